using System;

namespace Helpers {
    /// <summary>
    /// An item kind and how many of it lie in one bag or chest slot.
    /// </summary>
    [Serializable]
    public class ItemData {
        public AbstractItem item;
        public int count;

        public ItemData() {
        }

        public ItemData(AbstractItem item, int count) {
            this.item = item;
            this.count = count;
        }
    }
}
