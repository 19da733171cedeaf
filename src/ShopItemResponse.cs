using System;

/// <summary>
/// A shop item as the server sends it. An empty productId marks an exchange for in-game currency,
/// a non-empty one a pack bought through the store.
/// </summary>
[Serializable]
public class ShopItemResponse
{
    public int id;
    public long count;
    public string currencyItemUrl = "";
    public SHOP_TYPE shopType;
    public string productId = "";
    public ShopItemPriceResponse price;
    public long saleOldItemsCount;
}
