// Stand-in for Unity IAP (UnityEngine.Purchasing): a local store that lists the products and answers every purchase unpaid.
//
// TEST-ONLY SWITCH: UnityHost.StoreTestSwitch.Paid. While it is false (always, outside tests) every purchase fails with
// PurchaseFailureReason.PaymentDeclined. Only tests may set it to true; the store then gives the product a Google Play style
// receipt and calls IStoreListener.ProcessPurchase. The Player, the servers and the project's code never set it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityHost
{
    /// <summary>Set by tests only: when Paid is true the billing stand-in accepts purchases as paid.</summary>
    public static class StoreTestSwitch
    {
        public static bool Paid;
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);

        string GetTransactionReceiptForProduct(Product product);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void InitiatePurchase(string productId);

        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type)
        {
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }

        public ProductType type { get; private set; }

        public override bool Equals(object obj)
        {
            ProductDefinition other = obj as ProductDefinition;
            return other != null && other.id == id;
        }

        public override int GetHashCode()
        {
            return id == null ? 0 : id.GetHashCode();
        }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString, string localizedTitle, string localizedDescription, string isoCurrencyCode, decimal localizedPrice)
        {
            this.localizedPriceString = localizedPriceString;
            this.localizedTitle = localizedTitle;
            this.localizedDescription = localizedDescription;
            this.isoCurrencyCode = isoCurrencyCode;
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
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase { get; internal set; }

        public string transactionID { get; internal set; }

        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        // The Google Play purchase data the receipt was built from; the Apple receipt is derived from it.
        internal string purchaseJson;
    }

    public class ProductCollection
    {
        private readonly List<Product> items;

        internal ProductCollection(List<Product> items)
        {
            this.items = items;
        }

        public Product[] all
        {
            get { return items.ToArray(); }
        }

        public HashSet<Product> set
        {
            get { return new HashSet<Product>(items); }
        }

        public Product WithID(string id)
        {
            foreach (Product product in items)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return WithStoreSpecificID(id);
        }

        public Product WithStoreSpecificID(string id)
        {
            foreach (Product product in items)
            {
                if (product.definition.storeSpecificId == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<IPurchasingModule> modules = new List<IPurchasingModule>();
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            ConfigurationBuilder builder = new ConfigurationBuilder();
            if (first != null)
            {
                builder.modules.Add(first);
            }
            if (rest != null)
            {
                foreach (IPurchasingModule module in rest)
                {
                    if (module != null)
                    {
                        builder.modules.Add(module);
                    }
                }
            }
            return builder;
        }

        /// <summary>The products added so far, each id once.</summary>
        public HashSet<ProductDefinition> products
        {
            get { return new HashSet<ProductDefinition>(definitions); }
        }

        internal IList<IPurchasingModule> Modules
        {
            get { return modules; }
        }

        internal IList<ProductDefinition> Definitions
        {
            get { return definitions; }
        }

        /// <summary>Adds a product; adding an id a second time is ignored.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("Product id must not be empty", "id");
            }
            ProductDefinition definition = new ProductDefinition(id, type);
            if (!definitions.Contains(definition))
            {
                definitions.Add(definition);
            }
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Builds the local store with the builder's products and reports to the listener at once.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            if (builder == null || builder.Modules.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            if (builder.Definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            List<Product> items = new List<Product>();
            foreach (ProductDefinition definition in builder.Definitions)
            {
                // Each product gets placeholder metadata: an empty price string, description and
                // currency code, a price of 0, and the id as its title. Every product is also
                // available to purchase. Unity IAP fills all of this from the store's listing
                // instead.
                items.Add(new Product(definition, new ProductMetadata(string.Empty, definition.id, string.Empty, string.Empty, 0m)));
            }
            LocalStore store = new LocalStore(listener, new ProductCollection(items));
            // The listener hears the result synchronously, before Initialize returns, whereas
            // Unity IAP reports it asynchronously once the store answers.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store controller, its extension provider and its Apple extensions in one.</summary>
    internal sealed class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;
        private readonly ProductCollection collection;
        private readonly List<Product> pending = new List<Product>();
        // Kept as the SDK keeps it; this store never defers a purchase, so it is never called.
#pragma warning disable 0414
        private Action<Product> deferredListener;
#pragma warning restore 0414

        public LocalStore(IStoreListener listener, ProductCollection collection)
        {
            this.listener = listener;
            this.collection = collection;
        }

        public ProductCollection products
        {
            get { return collection; }
        }

        public void InitiatePurchase(string productId)
        {
            Product product = collection.WithID(productId);
            if (product == null)
            {
                // An unknown id is reported as unavailable, with a product made from that id.
                product = new Product(new ProductDefinition(productId, ProductType.Consumable), null);
                product.availableToPurchase = false;
            }
            InitiatePurchase(product);
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                return;
            }
            if (!product.availableToPurchase || collection.WithID(product.definition.id) != product)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (pending.Contains(product))
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            if (!UnityHost.StoreTestSwitch.Paid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            GiveReceipt(product);
            PurchaseProcessingResult outcome = listener.ProcessPurchase(new PurchaseEventArgs(product));
            if (outcome == PurchaseProcessingResult.Pending)
            {
                // A purchase left Pending is remembered only by this LocalStore instance, where it
                // blocks a repeat purchase until ConfirmPendingPurchase. Unity IAP instead hands
                // unconfirmed purchases to ProcessPurchase again on a later initialisation, and
                // this stub never does that.
                pending.Add(product);
            }
        }

        public void ConfirmPendingPurchase(Product product)
        {
            pending.Remove(product);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T)
            {
                return (T)(object)this;
            }
            return default(T);
        }

        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
            deferredListener = callback;
        }

        /// <summary>The purchase of the product in base64, as the App Store hands a receipt over; empty when not bought.</summary>
        public string GetTransactionReceiptForProduct(Product product)
        {
            if (product == null || string.IsNullOrEmpty(product.purchaseJson))
            {
                return string.Empty;
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(product.purchaseJson));
        }

        /// <summary>
        /// Gives the product a new transaction and Unity IAP's unified receipt for Google Play:
        /// {"Store":"GooglePlay","TransactionID":..,"Payload":"{\"json\":\"{..purchase..}\",\"signature\":\"\"}"}.
        /// </summary>
        private static void GiveReceipt(Product product)
        {
            JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            // The order id is random digits, generated locally in the shape of a Google Play order
            // id, so it has no matching order with Google.
            string orderId = "GPA." + Digits(4) + "-" + Digits(4) + "-" + Digits(4) + "-" + Digits(5);
            Dictionary<string, object> purchase = new Dictionary<string, object>
            {
                { "orderId", orderId },
                { "packageName", Application.identifier },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", token }
            };
            string purchaseJson = JsonSerializer.Serialize(purchase, plain);
            Dictionary<string, string> payload = new Dictionary<string, string>
            {
                { "json", purchaseJson },
                { "signature", string.Empty }
            };
            string transactionId = Guid.NewGuid().ToString();
            Dictionary<string, string> receipt = new Dictionary<string, string>
            {
                { "Store", "GooglePlay" },
                { "TransactionID", transactionId },
                { "Payload", JsonSerializer.Serialize(payload, plain) }
            };
            product.purchaseJson = purchaseJson;
            product.transactionID = transactionId;
            product.receipt = JsonSerializer.Serialize(receipt, plain);
        }

        private static string Digits(int count)
        {
            StringBuilder text = new StringBuilder(count);
            for (int index = 0; index < count; index++)
            {
                text.Append((char)('0' + RandomNumberGenerator.GetInt32(10)));
            }
            return text.ToString();
        }
    }
}
