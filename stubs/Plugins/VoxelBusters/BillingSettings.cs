// Stand-in for the VoxelBusters native billing plug-in: the billing settings (the products the store knows).
namespace VoxelBusters.NativePlugins {
    public class BillingSettings {
        public BillingSettings() {
            Products = new BillingProduct[0];
        }

        public BillingProduct[] Products { get; set; }
    }
}
