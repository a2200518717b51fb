// Stand-in for Unity IAP's codeless store (UnityEngine.Purchasing), written from the game's callers: products are known
// by the ids the game asks for, at a placeholder price, and the store answers every purchase as not paid (failed).
// Only a test's own call, CodelessIAPStoreListener.PayNextPurchaseForTest(), makes one purchase pay.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id { get; }

        internal ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; }
        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }

        internal ProductMetadata(decimal localizedPrice, string localizedPriceString, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.localizedPriceString = localizedPriceString;
            this.isoCurrencyCode = isoCurrencyCode;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }

        internal Product(string id)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata(0.99m, "$0.99", "USD");
            availableToPurchase = true;
        }
    }

    public class CodelessIAPStoreListener
    {
        private static CodelessIAPStoreListener instance;
        private static bool payNext;
        private readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        /// <summary>Raised when a product's info (price) is known: at once, each time the game asks for the product.</summary>
        public static event Action<Product> productInfo;

        public static CodelessIAPStoreListener Instance
        {
            get { return instance ?? (instance = new CodelessIAPStoreListener()); }
        }

        /// <summary>For tests only: the next purchase is answered as paid (once).</summary>
        public static void PayNextPurchaseForTest()
        {
            payNext = true;
        }

        public Product GetProduct(string productID)
        {
            Product product = Find(productID);
            if (product != null)
                productInfo?.Invoke(product);
            return product;
        }

        internal Product Find(string productID)
        {
            if (string.IsNullOrEmpty(productID))
                return null;
            if (!products.TryGetValue(productID, out Product product))
            {
                product = new Product(productID);
                products[productID] = product;
            }
            return product;
        }

        /// <summary>The store's answer to a purchase: not paid, unless a test asked for the next one to be paid.</summary>
        internal bool Pay(string productID, Product product)
        {
            if (product == null)
            {
                Engine.Record("purchase: '" + productID + "' -> failed (no such product)");
                return false;
            }
            if (payNext)
            {
                payNext = false;
                Engine.Record("purchase: " + product.definition.id + " -> paid (test)");
                return true;
            }
            Engine.Record("purchase: " + product.definition.id + " -> failed (not paid)");
            return false;
        }
    }

    /// <summary>A purchase button: a press of the Button on its object asks the store for productId.</summary>
    public class IAPButton : MonoBehaviour
    {
        public string productId;

        public UnityEvent<Product> onPurchaseComplete { get; } = new UnityEvent<Product>();

        private void Awake()
        {
            Button button = GetComponent<Button>();
            if (button == null)
                button = gameObject.AddComponent<Button>();
            button.onClick.AddListener(Purchase);
        }

        /// <summary>What a press does: asks the store; onPurchaseComplete is raised only if the purchase was paid.</summary>
        public void Purchase()
        {
            Product product = CodelessIAPStoreListener.Instance.Find(productId);
            if (CodelessIAPStoreListener.Instance.Pay(productId, product))
                onPurchaseComplete.Invoke(product);
        }
    }
}
