// Stand-in for the Spine runtime: skeleton data (animations, slots with their attachments, skins) that the scene declares.
using System;
using System.Collections.Generic;

namespace Spine {
    /// <summary>
    /// Plain serializable fields, so that Instantiate copies the data with the component.
    /// </summary>
    [Serializable]
    public class SkeletonData {
        [Serializable]
        internal class SlotData {
            public string name;
            // The attachment the setup pose shows; null leaves the slot empty.
            public string attachmentName;
            public List<Attachment> attachments = new List<Attachment>();
        }

        internal List<SlotData> slots = new List<SlotData>();
        internal List<Animation> animations = new List<Animation>();
        List<Skin> skins = new List<Skin>();

        public SkeletonData() {
            skins.Add(new Skin("default", this));
        }

        /// <summary>
        /// Null for a name the scene did not declare.
        /// </summary>
        public Animation FindAnimation(string name) {
            if (name == null)
                throw new ArgumentNullException("name");
            return animations.Find(a => a.name == name);
        }

        public Skin FindSkin(string name) {
            if (name == null)
                throw new ArgumentNullException("name");
            return skins.Find(s => s.Name == name);
        }

        public int FindSlotIndex(string name) {
            return slots.FindIndex(s => s.name == name);
        }

        /// <summary>
        /// Adds the slot and the attachments it lacks; returns the slot index.
        /// </summary>
        internal int AddSlot(string name, params string[] attachmentNames) {
            int index = FindSlotIndex(name);
            if (index < 0) {
                slots.Add(new SlotData { name = name, attachmentName = attachmentNames.Length > 0 ? attachmentNames[0] : null });
                index = slots.Count - 1;
            }
            foreach (var a in attachmentNames)
                if (a != null)
                    FindAttachment(index, a);
            return index;
        }

        internal Attachment FindAttachment(int slotIndex, string name) {
            var list = slots[slotIndex].attachments;
            var attachment = list.Find(a => a.Name == name);
            if (attachment == null)
                list.Add(attachment = new Attachment(name));
            return attachment;
        }
    }
}
