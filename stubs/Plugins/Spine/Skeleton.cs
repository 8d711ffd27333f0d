// Stand-in for the Spine runtime: a skeleton instance (slots, skin, flip; no bones, nothing is drawn).
using System;
using System.Collections.Generic;

namespace Spine {
    public class Skeleton {
        readonly SkeletonData data;
        readonly List<Slot> slots = new List<Slot>();
        public Skin skin;
        public bool flipX;

        public Skeleton(SkeletonData data) {
            this.data = data;
            Sync();
        }

        public bool FlipX {
            get { return flipX; }
            set { flipX = value; }
        }

        public Slot FindSlot(string slotName) {
            int index = FindSlotIndex(slotName);
            return index < 0 ? null : slots[index];
        }

        public int FindSlotIndex(string slotName) {
            Sync();
            return slots.FindIndex(s => s.ToString() == slotName);
        }

        public void SetSkin(string skinName) {
            var newSkin = data.FindSkin(skinName);
            if (newSkin == null)
                throw new ArgumentException("Skin not found: " + skinName, "skinName");
            skin = newSkin;
        }

        /// <summary>
        /// Null empties the slot. A slot or attachment the scene did not declare is added to the data,
        /// as the real skeleton file would have it.
        /// </summary>
        public void SetAttachment(string slotName, string attachmentName) {
            int index = data.AddSlot(slotName);
            Sync();
            slots[index].attachment = attachmentName == null ? null : data.FindAttachment(index, attachmentName);
        }

        /// <summary>
        /// Slots mirror the data's (same indices); a new slot starts with the attachment of the setup
        /// pose.
        /// </summary>
        void Sync() {
            for (int i = slots.Count; i < data.slots.Count; i++) {
                var s = data.slots[i];
                slots.Add(new Slot(s.name, s.attachments.Find(a => a.Name == s.attachmentName)));
            }
        }
    }
}
