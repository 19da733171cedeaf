/// <summary>
/// Exposes a product's currency and price as strings, separately or combined.
/// </summary>
public interface ProductWrapperIF
{
	string GetCurrency();

	string GetPrice();

	string GetPriceWithCurrency();
}
