/*
 * Builds the low-balance popup prefab, with a bonus block and three offer-block prefabs, and an
 * OPEN_CHEST scene holding one chest result tile. Item makes each offer block and returns it as a
 * prefab, so LOW_BALANCE passes finished prefabs into the popup script's fields. OPEN_CHEST
 * activates its root first and then calls InitItems, so the tile is filled after its scripts have
 * woken.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The low-balance popup with its three offer blocks and delimiter, and a chest result tile.
/// </summary>
public static partial class Prefabs
{
    /// <summary>
    /// Boot finds this method through its name, like the other public Prefabs methods.
    /// </summary>
    public static GameObject LOW_BALANCE()
    {
        GameObject root = Build.Root("LowBalancePopup");
        Button back = Build.Button(root, "Back");
        GameObject window = Build.Go("Window", root);
        Text header = Build.Text(window, "Header", "НЕДОСТАТОЧНО ДОЛЛАРОВ");
        Button close = Build.Button(window, "Close");
        GameObject container = Build.Go("Container", window);
        GameObject bonus = Build.Go("Bonus", container);
        Image bonusImage = Build.Image(bonus, "Image");
        bonusImage.sprite = Build.Sprite("slots_bonus");
        GameObject ready = Build.Text(bonus, "Ready", "Бонус готов!").gameObject;
        GameObject notReady = Build.Text(bonus, "NotReady", "Бонус через").gameObject;
        Text timer = Build.Text(bonus, "Timer");
        // NotReady and Timer start hidden, so the bonus block first shows the Ready text.
        notReady.SetActive(false);
        timer.gameObject.SetActive(false);
        Button bonusButton = Build.Button(bonus, "BonusButton", "Играть");
        Build.Add<LowBalancePopupScript>(root, "parentButton", back, "closeButton", close,
            "container", (RectTransform)container.transform, "headerText", header,
            "bonusImage", bonusImage, "bonusGO", bonus, "bonusReadyTextGO", ready,
            "bonusNotReadyTextGO", notReady, "bonusTimerText", timer, "bonusButton", bonusButton,
            "oneTimeOfferPrefab", Item("OneTimeOfferBlock", true, "Купить"),
            "buyPrefab", Item("BuyBlock", false, "Купить"),
            "exchangePrefab", Item("ExchangeBlock", false, "0"),
            "delimeterPrefab", Build.Prefab(Build.Root("Delimiter")));
        return Build.Prefab(root);
    }

    /// <summary>An offer block; a one-time offer also has the old count and the sale arrow.</summary>
    static GameObject Item(string name, bool offer, string buyLabel)
    {
        GameObject root = Build.Root(name);
        Image pile = Build.Image(root, "Pile");
        pile.sprite = Build.Sprite("dollars_pile");
        Build.Add<LowBalancePopupItemScript>(root, "pileImage", pile,
            "currencyImage", Build.Image(root, "Currency"),
            "currencyCountText", Build.Text(root, "Count"),
            "buyButton", Build.Button(root, "BuyButton", buyLabel),
            "goldPile", Build.Sprite("gold_pile"),
            "arrowSprites", Build.Sprites("sale_25", "sale_50", "sale_75", "sale_100"));
        // Build.Add returns the LowBalancePopupItemScript already on the root, so this call only
        // sets the two extra fields of a one-time offer.
        if (offer)
        {
            Build.Add<LowBalancePopupItemScript>(root, "currencyOldCountText", Build.Text(root, "OldCount"),
                "saleArrowImage", Build.Image(root, "SaleArrow"));
        }
        return Build.Prefab(root);
    }
}

public static partial class Scenes
{
    /// <summary>
    /// A chest result tile, filled as the chest-opening screen fills it: a rare background, no
    /// count (the item is new to the user) and a compensation of 500 gold for a duplicate.
    /// </summary>
    public static void OPEN_CHEST()
    {
        GameObject root = Build.Root("Chest");
        GameObject tile = Build.Go("Tile", root);
        Image background = Build.Image(tile, "Background");
        background.sprite = Build.Sprite("tile_background");
        Image item = Build.Image(tile, "Item");
        Image available = Build.Image(tile, "Available");
        available.sprite = Build.Sprite("available_mark");
        OpenChestResultItemScript script = Build.Add<OpenChestResultItemScript>(tile,
            "backgroundImage", background, "itemImage", item, "countText", Build.Text(tile, "Count"),
            "componentSpriteScript", Build.Add<ComponentSpriteScript>(item.gameObject),
            "availableImageGO", available.gameObject, "duplicateSprite", Build.Sprite("duplicate_mark"),
            "anim", Build.Add<Animator>(tile));
        // The root is activated before InitItems, so the tile's Awake has already run when the
        // tile is filled.
        Build.Done(root);
        // InitItems receives the rare background sprite, the count text and an ItemView with an
        // image URL and a description.
        script.InitItems(Build.Sprite("rare_background"), "", new ItemView { url = "http://cdn/gold_500.png", itemDescription = "500 золота" });
    }
}
