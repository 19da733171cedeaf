using DurakNetwork;

/// <summary>
/// The shop's requests to the server.
/// </summary>
public static class ShopBuffer
{
    public static void BuyItem(int itemId, SHOP_TYPE shopType)
    {
        NetworkController.Send(SHOP_COMMAND.BUY_ITEM, new { itemId = itemId, shopType = shopType });
    }
}
