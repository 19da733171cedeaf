// Stand-in for the app store's billing (the in-app purchase service behind IAPManager): it knows
// no product unless a test adds one, and answers every purchase unpaid. Only a test's own call
// (AddProduct) changes what it knows; nothing here ever pays.
using System;
using System.Collections.Generic;

namespace Billing
{
    /// <summary>A product as the store lists it: its id and its localized price.</summary>
    public class StoreProduct
    {
        public readonly string id;
        public readonly string price;
        public readonly string currency;

        public StoreProduct(string id, string price, string currency)
        {
            this.id = id;
            this.price = price;
            this.currency = currency;
        }
    }

    public static class Store
    {
        static readonly Dictionary<string, StoreProduct> products = new Dictionary<string, StoreProduct>();
        /// <summary>Each product id a purchase was started for, in order.</summary>
        public static readonly List<string> purchases = new List<string>();

        /// <summary>For tests: the store lists this product from now on.</summary>
        public static void AddProduct(StoreProduct product)
        {
            products[product.id] = product;
        }

        /// <summary>The listed product with this id, or null.</summary>
        public static StoreProduct WithID(string id)
        {
            StoreProduct product;
            return products.TryGetValue(id, out product) ? product : null;
        }

        /// <summary>Starts a purchase; the store answers at once that it failed, unpaid.</summary>
        public static void InitiatePurchase(string id, Action<string, string> onFailed)
        {
            purchases.Add(id);
            onFailed(id, "unpaid");
        }
    }
}
