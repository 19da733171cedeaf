using Billing;
using UnityEngine;

/// <summary>
/// In-app purchases through the store: its products' prices and starting a purchase. Goods come
/// only from the server once a purchase is paid, never from here.
/// </summary>
public class IAPManager
{
    private static IAPManager instance;

    public static IAPManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new IAPManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// The store's product with this id, or null when the store does not list it.
    /// </summary>
    public ProductWrapperIF GetProduct(string productId)
    {
        StoreProduct product = Store.WithID(productId);
        return product == null ? null : new StoreProductWrapper(product);
    }

    public void BuyProductID(string productId)
    {
        Store.InitiatePurchase(productId, OnPurchaseFailed);
    }

    private void OnPurchaseFailed(string productId, string reason)
    {
        Debug.LogWarning("IAPManager >> purchase of " + productId + " failed: " + reason);
    }
}
