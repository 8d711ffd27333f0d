// Stand-in for the VoxelBusters native billing plug-in: a product of the store.
namespace VoxelBusters.NativePlugins {
    public class BillingProduct {
        public string ProductIdentifier { get; set; }
        public float Price { get; set; }
        public string CurrencySymbol { get; set; }
    }
}
