// Stand-in for the VoxelBusters native billing plug-in: the plug-in's settings.
namespace VoxelBusters.NativePlugins {
    public static class NPSettings {
        static readonly BillingSettings billing = new BillingSettings();

        public static BillingSettings Billing {
            get { return billing; }
        }
    }
}
