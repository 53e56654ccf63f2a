// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: there is no store. Products
// come from the ConfigurationBuilder, each with the metadata (title, price) of its entry in the
// stand-in's own catalogue; initialising answers OnInitialized a frame later; every
// purchase is declined (OnPurchaseFailed with PaymentDeclined) a frame later. Only a test may make
// the next purchase go through, by setting FakeStore.PayNextPurchase (nothing in the game, the
// host or the settings does): then ProcessPurchase gets the product with a receipt.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }
    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }
    public enum InitializationFailureReason { PurchasingUnavailable = 0, NoProductsAvailable = 1, AppNotKnown = 2 }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0, ExistingPurchasePending = 1, ProductUnavailable = 2, SignatureInvalid = 3,
        UserCancelled = 4, PaymentDeclined = 5, DuplicateTransaction = 6, Unknown = 7
    }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product WithID(string id) { return list.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new FakeStore(listener);
            foreach (ProductDefinition d in builder.products) store.products.list.Add(new Product { definition = d, metadata = FakeStore.Metadata(d.id) });
            FakeStore.NextFrame(() =>
            {
                if (store.products.list.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>The store that answers the game (not Unity API). Declines every purchase but one a test allowed.</summary>
    public sealed class FakeStore : IStoreController, IExtensionProvider
    {
        static int transactions;
        static List<Action> answers;

        /// <summary>The store's catalogue, as a store console holds it: each product id with its title and price.</summary>
        static readonly Dictionary<string, ProductMetadata> catalogue = new Dictionary<string, ProductMetadata>
        {
            { "gems_1", new ProductMetadata("$0.99", "80 Gems", "A pouch of gems", "USD", 0.99m) },
            { "gems_2", new ProductMetadata("$4.99", "500 Gems", "A chest of gems", "USD", 4.99m) },
            { "first_time_buyer", new ProductMetadata("$1.99", "Starter Pack", "Coins, gems and a box, once", "USD", 1.99m) },
        };

        /// <summary>A product's metadata from the catalogue; a product not in it has empty metadata.</summary>
        internal static ProductMetadata Metadata(string id)
        {
            ProductMetadata metadata;
            return catalogue.TryGetValue(id, out metadata) ? metadata : new ProductMetadata(string.Empty, string.Empty, string.Empty, string.Empty, 0m);
        }

        /// <summary>Set only by tests: the next purchase is paid, then it goes back to false.</summary>
        public static bool PayNextPurchase;

        readonly IStoreListener listener;

        internal FakeStore(IStoreListener listener) { this.listener = listener; }

        static FakeStore() { Engine.OnReset += () => PayNextPurchase = false; }

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(Product product)
        {
            product = products.WithID(product.definition.id);
            bool pay = PayNextPurchase && product != null;
            if (pay) PayNextPurchase = false;
            NextFrame(() =>
            {
                if (product == null) listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                else if (!pay) listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                else
                {
                    product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"fake-" + ++transactions + "\",\"Payload\":\"" + product.definition.id + "\"}";
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            });
        }

        /// <summary>The purchase is done with: the product's receipt goes.</summary>
        public void ConfirmPendingPurchase(Product product) { product.receipt = null; }

        /// <summary>Answers wait for the next frame, as a store's do; a reset drops them.</summary>
        internal static void NextFrame(Action action)
        {
            if (answers == null)
            {
                answers = new List<Action>();
                Engine.OnReset += () => answers.Clear();
                Engine.BeforeUpdate += () =>
                {
                    Action[] due = answers.ToArray();
                    answers.Clear();
                    foreach (Action a in due)
                        try { a(); }
                        catch (Exception e) { Debug.LogException(e); }
                };
            }
            answers.Add(action);
        }
    }
}
