// Stand-in for the VoxelBusters native billing plug-in: the outcome of a purchase.
namespace VoxelBusters.NativePlugins {
    public class BillingTransaction {
        public string ProductIdentifier { get; set; }
        public string TransactionIdentifier { get; set; }
        public eBillingTransactionState TransactionState { get; set; }
        public eBillingTransactionVerificationState VerificationState { get; set; }
    }
}
