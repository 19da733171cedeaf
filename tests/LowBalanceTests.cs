/*
 * Covers the low-balance popup opened by SHOP_COMMAND.LOW_BALANCE, and the open-chest result tile.
 * Open wraps view fields and item JSON into one message. Blocks lists the popup container's active
 * children in order, so a test can see which block each item produced. The item constants differ
 * in what they carry: a sale offer, a pack whose product is registered in the Store, and an
 * exchange priced in a count. Purchases are checked through the server's received requests and the
 * Store's purchase list.
 */
using System.Linq;
using Billing;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class LowBalanceTests
{
    const string Popup = "PopupManager/LowBalancePopup(Clone)";
    const string Container = Popup + "/Window/Container";
    /// <summary>
    /// OldCount comes from saleOldItemsCount. The product id of this offer is never registered in
    /// the Store.
    /// </summary>
    const string Offer = "{\"id\":1,\"count\":5000,\"saleOldItemsCount\":2500,\"productId\":\"offer_unlisted\",\"shopType\":0}";
    const string Pack = "{\"id\":2,\"count\":1000,\"productId\":\"pack_listed\",\"shopType\":0}";
    const string Gold = "\"popupType\":0";
    /// <summary>
    /// The exchange price of 20000 shows on its button as it is, without separators.
    /// </summary>
    const string Exchange = "{\"id\":3,\"count\":100,\"shopType\":0,\"price\":{\"count\":20000}}";

    /// <summary>Sends LOW_BALANCE with these view fields and items.</summary>
    static void Open(string fields, params string[] items)
    {
        Host.Run("send SHOP_COMMAND.LOW_BALANCE {" + fields + ",\"items\":[" + string.Join(",", items) + "]}");
    }

    static string[] Blocks()
    {
        // Inactive children, such as a hidden Bonus block, are left out of the list.
        return EngineHost.Find(Container).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.gameObject.name).ToArray();
    }

    [Fact]
    public void LowBalanceShowsABlockPerItemWithDelimitersAndDoesNotStackWhenOpenedAgain()
    {
        TestHost.Start();
        // Registering the pack's product makes its button show the store price and currency, 99
        // RUB.
        Store.AddProduct(new StoreProduct("pack_listed", "99", "RUB"));
        Open("\"popupType\":0,\"offerPercent\":50", Offer, Pack, Exchange);

        Assert.Equal("НЕДОСТАТОЧНО ЗОЛОТА", TestHost.TextAt(Popup + "/Window/Header"));
        // Each item becomes a block of its kind. A Delimiter sits between neighbouring blocks,
        // with none after the last.
        Assert.Equal(new[] { "OneTimeOfferBlock(Clone)", "Delimiter(Clone)", "BuyBlock(Clone)", "Delimiter(Clone)", "ExchangeBlock(Clone)" }, Blocks());
        Assert.Equal("2500", TestHost.TextAt(Container + "/OneTimeOfferBlock(Clone)/OldCount"));
        // offerPercent 50 selects the sale_50 arrow sprite.
        Assert.Equal("sale_50", EngineHost.Find(Container + "/OneTimeOfferBlock(Clone)/SaleArrow").GetComponent<Image>().sprite.name);
        Assert.Equal("Купить", TestHost.TextAt(Container + "/OneTimeOfferBlock(Clone)/BuyButton/Text"));
        Assert.Equal("99 RUB", TestHost.TextAt(Container + "/BuyBlock(Clone)/BuyButton/Text"));
        Assert.Equal("gold_pile", EngineHost.Find(Container + "/BuyBlock(Clone)/Pile").GetComponent<Image>().sprite.name);
        Assert.Equal("20000", TestHost.TextAt(Container + "/ExchangeBlock(Clone)/BuyButton/Text"));

        // Init on the popup that is already open replaces its blocks instead of adding to them.
        // With offerPercent 30 the arrow is hidden.
        EngineHost.Find(Popup).GetComponent<IPopup>().Init(JsonHelper.ToObject<LowBalanceView>("{\"popupType\":0,\"offerPercent\":30,\"items\":[" + Offer + "]}"));
        EngineHost.Frame();
        Assert.Equal(new[] { "OneTimeOfferBlock(Clone)" }, Blocks());
        Assert.False(EngineHost.Find(Container + "/OneTimeOfferBlock(Clone)/SaleArrow").activeSelf);
    }

    [Fact]
    public void AnExchangeIsBoughtFromTheServerAndAPackFromTheStoreWhichLeavesItUnpaid()
    {
        TestHost.Start();
        Open(Gold, Exchange);
        EngineHost.Click(EngineHost.Find(Container + "/ExchangeBlock(Clone)/BuyButton"));
        // Buying an exchange sends BUY_ITEM with the item and shop type, then GET_LOBBY_DATA, and
        // closes the popup.
        Assert.True(EngineHost.RunUntil(() => Host.server.Received.Count == 2));
        EngineHost.Frame();
        Assert.Null(EngineHost.Find(Popup));
        Assert.Equal("BUY_ITEM {\"itemId\":3,\"shopType\":0}\nGET_LOBBY_DATA \n", Host.Run("requests"));

        // Store.purchases keeps growing across tests, so the count is taken before the click.
        int purchases = Store.purchases.Count;
        Open(Gold, Pack);
        EngineHost.Click(EngineHost.Find(Container + "/BuyBlock(Clone)/BuyButton"));
        Assert.True(EngineHost.RunUntil(() => Host.server.Received.Count == 4));
        EngineHost.Frame(3);
        Assert.Equal("pack_listed", Store.purchases.Last());
        Assert.Equal(purchases + 1, Store.purchases.Count);
        // A store pack sends a TRY_BUY_GOLD stat action instead of BUY_ITEM, then GET_LOBBY_DATA.
        // The pack's product id is recorded as one store purchase.
        Assert.Equal(new[] { (int)USER_COMMAND.USER_STAT_ACTION, (int)LOBBY_COMMAND.GET_LOBBY_DATA },
            Host.server.Received.Skip(2).Select(r => r.command));
        Assert.Contains("\"action\":" + (int)STAT_ACTION.TRY_BUY_GOLD, Host.server.Received[2].data);
        Assert.Null(EngineHost.Find(Popup));
    }

    [Fact]
    public void TheDollarsBonusCountsDownThenLoadsTheSlotsAndIsHiddenInsideThem()
    {
        TestHost.Start();
        // popupType 1 with a bonus timer of 2000 ms adds a Bonus block last. The block shows
        // 00:00:02 with its button and Ready hidden.
        Open("\"popupType\":1,\"bonusAvailable\":true,\"bonusTimer\":2000", Exchange);
        Assert.Equal("НЕДОСТАТОЧНО ДОЛЛАРОВ", TestHost.TextAt(Popup + "/Window/Header"));
        Assert.Equal("Bonus", Blocks().Last());
        Assert.False(EngineHost.Find(Container + "/Bonus/BonusButton").activeSelf);
        Assert.False(EngineHost.Find(Container + "/Bonus/Ready").activeSelf);
        Assert.Equal("00:00:02", TestHost.TextAt(Container + "/Bonus/Timer"));

        // After 2.1 s, Ready replaces the timer. Clicking the button closes the popup and makes
        // SLOT_MINI_GAME the active scene.
        EngineHost.Advance(2.1f);
        Assert.True(EngineHost.Find(Container + "/Bonus/Ready").activeSelf);
        Assert.False(EngineHost.Find(Container + "/Bonus/Timer").activeSelf);
        Host.Run("click " + Container + "/Bonus/BonusButton");
        Assert.Null(EngineHost.Find(Popup));
        Assert.Equal("SLOT_MINI_GAME", SceneManager.GetActiveScene().name);

        // Opened again while that scene is active, the popup keeps the Bonus block hidden.
        Open("\"popupType\":1", Exchange);
        Assert.False(EngineHost.Find(Container + "/Bonus").activeSelf);
    }

    [Fact]
    public void AChestTileShowsItsCountOrItsMarkAndADuplicateTurnsIntoItsCompensation()
    {
        TestHost.Start();
        Host.Run("scene OPEN_CHEST");
        GameObject tile = EngineHost.Find("Chest/Tile");
        OpenChestResultItemScript script = tile.GetComponent<OpenChestResultItemScript>();
        Image background = EngineHost.Find("Chest/Tile/Background").GetComponent<Image>();
        GameObject mark = EngineHost.Find("Chest/Tile/Available");
        // The scene's tile starts as a hidden duplicate: count hidden, duplicate mark and rare
        // background.
        Assert.False(EngineHost.Find("Chest/Tile/Count").activeSelf);
        Assert.Equal("duplicate_mark", mark.GetComponent<Image>().sprite.name);
        Assert.Equal("rare_background", background.sprite.name);
        Assert.True(script.IsDuplicateItem() && script.itemHided);

        // ShowDuplicate fires Duplicate. The two animation event methods then swap in the
        // compensation: tile background, gold sprite, its count, and no mark.
        script.ShowDuplicate();
        Assert.Equal(new[] { "Duplicate" }, tile.GetComponent<Animator>().triggers);
        EngineHost.Call(script, "SetDuplicateItemsTrigger");
        EngineHost.Call(script, "EndShowDuplicateTrigger");
        EngineHost.Frame();
        Assert.Equal("tile_background", background.sprite.name);
        Assert.Equal("http://cdn/gold_500.png", EngineHost.Find("Chest/Tile/Item").GetComponent<Image>().sprite.name);
        Assert.Equal("500 золота", TestHost.TextAt("Chest/Tile/Count"));
        Assert.False(mark.activeSelf);
        Assert.True(script.endShowDuplicate);

        // InitItems with a count text shows that text and leaves the mark hidden.
        script.InitItems(null, "x3", null);
        Assert.Equal("x3", TestHost.TextAt("Chest/Tile/Count"));
        Assert.False(mark.activeSelf);
    }
}
