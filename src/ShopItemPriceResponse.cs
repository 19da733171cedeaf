using System;

/// <summary>
/// What a shop item costs in in-game currency.
/// </summary>
[Serializable]
public class ShopItemPriceResponse
{
    public long count;
}
