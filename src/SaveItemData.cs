/*
 * A serializable record of an item string, a count and a pair key.
 */
using System;

namespace Helpers {
    [Serializable]
    public class SaveItemData {
        public string item;
        public int count;
        public int pairKey;

        /// <summary>
        /// Leaves item null and both count and pairKey at 0.
        /// </summary>
        public SaveItemData() {
        }

        /// <summary>
        /// Without a pair key, pairKey is -1.
        /// </summary>
        public SaveItemData(string item, int count) : this(item, count, -1) {
        }

        public SaveItemData(string item, int count, int pairKey) {
            this.item = item;
            this.count = count;
            this.pairKey = pairKey;
        }
    }
}
