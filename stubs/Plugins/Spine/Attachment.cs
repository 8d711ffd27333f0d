// Stand-in for the Spine runtime: an attachment (an image a slot can show; nothing is drawn).
using System;

namespace Spine {
    [Serializable]
    public class Attachment {
        string name;

        public Attachment(string name) {
            this.name = name;
        }

        public string Name {
            get { return name; }
        }
    }
}
