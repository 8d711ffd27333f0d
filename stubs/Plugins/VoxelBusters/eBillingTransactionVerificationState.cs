// Stand-in for the VoxelBusters native billing plug-in: whether a purchase's receipt was verified.
namespace VoxelBusters.NativePlugins {
    public enum eBillingTransactionVerificationState {
        SUCCESS,
        FAILED
    }
}
