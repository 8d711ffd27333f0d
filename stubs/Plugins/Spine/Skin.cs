// Stand-in for the Spine runtime: a skin (every skin holds the attachments the skeleton data declares).
using System;
using System.Collections.Generic;

namespace Spine {
    [Serializable]
    public class Skin {
        string name;
        SkeletonData data;

        public Skin(string name, SkeletonData data) {
            this.name = name;
            this.data = data;
        }

        public string Name {
            get { return name; }
        }

        public void FindAttachmentsForSlot(int slotIndex, List<Attachment> attachments) {
            if (slotIndex >= 0 && slotIndex < data.slots.Count)
                attachments.AddRange(data.slots[slotIndex].attachments);
        }
    }
}
