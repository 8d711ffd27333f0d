// Stand-in for the VoxelBusters native billing plug-in: the store. No payment can be made: every purchase fails.
using System;
using System.Linq;

namespace VoxelBusters.NativePlugins {
    public class Billing {
        public delegate void RequestForBillingProductsCompletion(BillingProduct[] products, string error);

        public delegate void ProductPurchaseCompletion(BillingTransaction transaction);

        static RequestForBillingProductsCompletion productsRequest;

        /// <summary>
        /// The older name of DidFinishProductsRequestEvent: both names are one event.
        /// </summary>
        public static event RequestForBillingProductsCompletion DidFinishRequestForBillingProductsEvent {
            add { productsRequest += value; }
            remove { productsRequest -= value; }
        }

        public static event RequestForBillingProductsCompletion DidFinishProductsRequestEvent {
            add { productsRequest += value; }
            remove { productsRequest -= value; }
        }

        public static event ProductPurchaseCompletion DidFinishProductPurchaseEvent;

        /// <summary>
        /// Answers at once with the requested products that NPSettings.Billing holds.
        /// </summary>
        public void RequestForBillingProducts(BillingProduct[] products) {
            var known = NPSettings.Billing.Products ?? new BillingProduct[0];
            var found = products == null
                ? known
                : known.Where(p => p != null && products.Any(r => r != null && r.ProductIdentifier == p.ProductIdentifier)).ToArray();
            if (productsRequest != null)
                productsRequest(found, null);
        }

        /// <summary>
        /// Answers at once with a failed, unpaid transaction.
        /// </summary>
        public void BuyProduct(string productId) {
            Raise(new BillingTransaction {
                ProductIdentifier = productId,
                TransactionState = eBillingTransactionState.FAILED
            });
        }

        /// <summary>
        /// Stand-in only, for tests: raises DidFinishProductPurchaseEvent with a verified transaction
        /// in the given state. No game or example code calls it.
        /// </summary>
        public static void SimulateTransaction(string productId, eBillingTransactionState state) {
            Raise(new BillingTransaction {
                ProductIdentifier = productId,
                TransactionIdentifier = Guid.NewGuid().ToString(),
                TransactionState = state,
                VerificationState = eBillingTransactionVerificationState.SUCCESS
            });
        }

        static void Raise(BillingTransaction transaction) {
            if (DidFinishProductPurchaseEvent != null)
                DidFinishProductPurchaseEvent(transaction);
        }
    }
}
