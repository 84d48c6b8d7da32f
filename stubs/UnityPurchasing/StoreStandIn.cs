// Stand-in for Unity IAP (UnityEngine.Purchasing): the store itself; only a test's own StoreStandIn.Pay makes a purchase paid.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class StoreStandIn
    {
        static IStoreListener listener;
        static Controller controller;
        static readonly HashSet<string> owned = new HashSet<string>();
        static int transactions;

        class Controller : IStoreController, IExtensionProvider
        {
            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("Store: purchase of " + product.definition.id + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        internal static void Initialize(IStoreListener storeListener, List<ProductDefinition> definitions)
        {
            listener = storeListener;
            // Every product gets a zero USD price and its id as title; non-consumables paid
            // earlier come back with a receipt, as on a restore.
            controller = new Controller
            {
                products = new ProductCollection
                {
                    all = definitions.Select(d => new Product
                    {
                        definition = d,
                        metadata = new ProductMetadata { localizedPrice = 0m, isoCurrencyCode = "USD", localizedPriceString = "$0.00", localizedTitle = d.id },
                        availableToPurchase = true,
                        hasReceipt = owned.Contains(d.id),
                        transactionID = owned.Contains(d.id) ? "restored-" + d.id : null
                    }).ToArray()
                }
            };
            listener.OnInitialized(controller, controller);
        }

        public static PurchaseProcessingResult Pay(string productId)
        {
            Product product = controller.products.WithID(productId);
            product.hasReceipt = true;
            product.transactionID = "transaction-" + (++transactions);
            if (product.definition.type != ProductType.Consumable)
                owned.Add(productId);
            return listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public static void Reset()
        {
            listener = null;
            controller = null;
            owned.Clear();
            transactions = 0;
        }
    }
}
