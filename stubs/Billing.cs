// Stand-in for the VoxelBusters Native Plugins billing service (namespace VoxelBusters.NativePlugins,
// reached through NPBinding.Billing). There is no store here: every purchase finishes unpaid, as a
// failed transaction.
using System;

namespace VoxelBusters.NativePlugins
{
    public delegate void BillingTransactionCompletion(BillingTransaction transaction);

    public delegate void BillingProductsRequestCompletion(BillingProduct[] products, string error);

    public enum eBillingTransactionState
    {
        PURCHASED,
        FAILED
    }

    public enum eBillingTransactionVerificationState
    {
        SUCCESS
    }

    public class BillingProduct
    {
        public BillingProduct(string productIdentifier, string description)
        {
            ProductIdentifier = productIdentifier;
            Description = description;
        }

        public string ProductIdentifier { get; private set; }
        public string Description { get; private set; }
    }

    public class BillingTransaction
    {
        public BillingTransaction(string productIdentifier, eBillingTransactionState transactionState, eBillingTransactionVerificationState verificationState, string error)
        {
            ProductIdentifier = productIdentifier;
            TransactionState = transactionState;
            VerificationState = verificationState;
            Error = error;
        }

        public string ProductIdentifier { get; private set; }
        public eBillingTransactionState TransactionState { get; private set; }
        public eBillingTransactionVerificationState VerificationState { get; private set; }
        public string Error { get; private set; }
    }

    public class Billing
    {
        public static event BillingTransactionCompletion DidFinishProductPurchaseEvent;
        // Never raised here: no product list is ever requested from a store.
#pragma warning disable CS0067
        public static event BillingProductsRequestCompletion DidFinishRequestForBillingProductsEvent;
#pragma warning restore CS0067

        internal Billing()
        {
        }

        // The store's entry for an id; it knows nothing but the id.
        public BillingProduct GetStoreProduct(string productIdentifier)
        {
            if (string.IsNullOrEmpty(productIdentifier))
            {
                return null;
            }
            return new BillingProduct(productIdentifier, productIdentifier);
        }

        // Answers unpaid: the purchase finishes at once as a failed transaction.
        public void BuyProduct(BillingProduct product)
        {
            string id = product != null ? product.ProductIdentifier : null;
            string error = product != null ? "no store: payment not taken" : "unknown product";
            Console.WriteLine("billing: purchase of " + (id ?? "(none)") + " failed: " + error);
            FinishPurchase(new BillingTransaction(id, eBillingTransactionState.FAILED, eBillingTransactionVerificationState.SUCCESS, error));
        }

        private static void FinishPurchase(BillingTransaction transaction)
        {
            if (DidFinishProductPurchaseEvent != null)
            {
                DidFinishProductPurchaseEvent(transaction);
            }
        }
    }
}

// The plug-in's entry point.
public static class NPBinding
{
    private static readonly VoxelBusters.NativePlugins.Billing billing = new VoxelBusters.NativePlugins.Billing();

    public static VoxelBusters.NativePlugins.Billing Billing
    {
        get { return billing; }
    }
}
