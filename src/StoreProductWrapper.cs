using Billing;

/// <summary>
/// A store product as the scripts see it.
/// </summary>
public class StoreProductWrapper : ProductWrapperIF
{
    private readonly StoreProduct product;

    public StoreProductWrapper(StoreProduct product)
    {
        this.product = product;
    }

    public string GetCurrency()
    {
        return product.currency;
    }

    public string GetPrice()
    {
        return product.price;
    }

    public string GetPriceWithCurrency()
    {
        return product.price + " " + product.currency;
    }
}
