// Stand-in for the Spine runtime: a slot of a skeleton and the attachment it shows.
namespace Spine {
    public class Slot {
        readonly string name;
        public Attachment attachment;

        public Slot(string name, Attachment attachment) {
            this.name = name;
            this.attachment = attachment;
        }

        public override string ToString() {
            return name;
        }
    }
}
