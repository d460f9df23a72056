// Stands in for Unity IAP (UnityEngine.Purchasing): reads the catalog from data and answers every purchase unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class ProductCollection
    {
        internal readonly List<Product> All = new List<Product>();

        public Product WithID(string id)
        {
            return All.Find(p => p.definition.id == id);
        }
    }

    public class ProductCatalogItem
    {
        public string id;
    }

    // The products of Resources/Store/ProductCatalog.json, read as an asset.
    public class ProductCatalog : Object
    {
        public List<ProductCatalogItem> allProducts = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allValidProducts
        {
            get { return allProducts; }
        }

        public static ProductCatalog LoadDefaultCatalog()
        {
            var catalog = Resources.Load<ProductCatalog>("Store/ProductCatalog") ?? new ProductCatalog();
            Console.WriteLine("[store] catalog of " + catalog.allProducts.Count + " products");
            return catalog;
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> Ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }
    }

    public static class IAPConfigurationHelper
    {
        public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
        {
            foreach (var item in catalog.allProducts)
            {
                builder.Ids.Add(item.id);
            }
        }
    }

    public static class UnityPurchasing
    {
        // Stand-in's own switch, for tests only: when true, purchases are paid and ProcessPurchase
        // runs. The host never sets it.
        public static bool PayForTests;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener);
            foreach (var id in builder.Ids)
            {
                controller.products.All.Add(new Product { definition = new ProductDefinition { id = id } });
            }
            // OnInitialized is called here before Initialize returns, whereas Unity IAP reports
            // initialization later, asynchronously, after it has contacted the store.
            listener.OnInitialized(controller, controller);
        }

        private class StoreController : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener _listener;

            public StoreController(IStoreListener listener)
            {
                _listener = listener;
            }

            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                if (PayForTests)
                {
                    Console.WriteLine("[store] purchase " + product.definition.id + " paid");
                    // The returned result is ignored here; in Unity IAP, a Pending result leaves
                    // the purchase unconfirmed, and ProcessPurchase is called for it again on a
                    // later initialization.
                    _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    return;
                }
                Console.WriteLine("[store] purchase " + product.definition.id + " refused (unpaid)");
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
