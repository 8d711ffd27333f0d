// Stand-in for the VoxelBusters native billing plug-in: a product of the store.
namespace VoxelBusters.NativePlugins {
    public class BillingProduct {
        public string ProductIdentifier { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsConsumable { get; set; }
        public float Price { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
        public string CurrencySymbol { get; set; }
    }
}
