// Stand-in for the VoxelBusters native billing plug-in: the entry point to its services.
namespace VoxelBusters.NativePlugins {
    public class NPBinding {
        static readonly Billing billing = new Billing();

        public static Billing Billing {
            get { return billing; }
        }
    }
}
