// Stand-in for the VoxelBusters native billing plug-in: the state of a purchase.
namespace VoxelBusters.NativePlugins {
    public enum eBillingTransactionState {
        PURCHASED,
        FAILED,
        RESTORED
    }
}
