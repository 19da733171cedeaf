/*
 * Builds the card-table scene and a trash-cards popup prefab, wiring each component by serialized
 * field names. DURAK makes an inactive root and attaches the controllers to it. It then adds a
 * hand filled from one card prefab, the bottom panel and the tips banner, and activates the root
 * last, so every Awake sees its fields already set. The card, price and bottom-panel helpers
 * return objects that the caller passes into later Add calls, so each helper has to run before the
 * component that references its result.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The card table: the game's controllers, the player's hand of cards, the moving-cards
    /// container, a target place, the bottom panel and the tips banner.
    /// </summary>
    public static void DURAK()
    {
        GameObject table = Build.Root("DurakTable");
        Build.Add<DurakController>(table);
        Build.Add<CardsController>(table);
        Build.Add<InGameActionsController>(table);
        // MovingCardsContainer's MovementCards field gets the Transform of a new MovingCards
        // child. Build.Add sets fields from name and value pairs.
        Build.Add<MovingCardsContainer>(table, "MovementCards", Build.Go("MovingCards", table).transform);
        GameObject target = Build.Go("Target", table);
        target.transform.localPosition = new Vector3(300, 200, 0);
        Build.Image(target, "Shadow");
        Build.Image(target, "Frame");

        GameObject hand = Build.Go("Hand", table);
        hand.transform.localPosition = new Vector3(0, -300, 0);
        MyCards myCards = Build.Add<MyCards>(hand);
        // The prefab is made once and reused for every card added to the hand.
        GameObject cardPrefab = CardPrefab();
        RANK[] ranks = { RANK._6, RANK.QUEEN, RANK.ACE };
        for (int i = 0; i < ranks.Length; i++)
        {
            Card card = new Card { suit = SUIT.SPADES, rank = ranks[i] };
            GameObject go = myCards.AddCard(card, cardPrefab);
            // Gives names like SPADES_6 and SPADES_QUEEN: RANK._6 prints as _6, and TrimStart
            // drops the leading underscore.
            go.name = card.suit + "_" + card.rank.ToString().TrimStart('_');
            // Spaces the cards 60 apart around the hand's centre: i = 0, 1, 2 gives x = -60, 0,
            // 60.
            go.transform.localPosition = new Vector3(i * 60 - 60, 0, 0);
        }

        BottomPanel(table);

        GameObject tips = Build.Go("Tips", table);
        GameObject banner = Build.Go("Banner", tips);
        // The banner is deactivated before TipsScript is added. It therefore stays hidden after
        // the table root is activated, and the Awake of its scripts waits until the banner itself
        // becomes active.
        banner.SetActive(false);
        Build.Add<TipsScript>(banner);
        // GameTipsScript sits on the Tips parent and holds the banner's Animator and its Text.
        Build.Add<GameTipsScript>(tips, "tipsAnimator", Build.Add<Animator>(banner), "tipsText", Build.Text(banner, "Text"));
        Build.Done(table);
    }

    static GameObject CardPrefab()
    {
        // The card root starts inactive. Build.Prefab at the end hands it to EngineHost and then
        // activates it.
        GameObject card = Build.Root("Card");
        ((RectTransform)card.transform).sizeDelta = new Vector2(100, 140);
        Build.Add<Image>(card).sprite = Build.Sprite("card_face");
        Image newImage = Build.Image(card, "NewImage");
        // Alpha 0 makes NewImage fully transparent at first.
        newImage.color = new Color(1, 1, 1, 0);
        GameObject sharper = Build.Go("Sharper", card);
        Build.Image(sharper, "Mark").sprite = Build.Sprite("sharper_mark");
        GameObject trigger = Build.Go("Trigger", card);
        // TriggerCard's boxCollider field gets a BoxCollider added to the same Trigger object.
        TriggerCard triggerCard = Build.Add<TriggerCard>(trigger, "boxCollider", Build.Add<BoxCollider>(trigger));
        Build.Add<Draggable>(card, "newImage", newImage, "sharperScript", Build.Add<SharperCard>(sharper), "triggerCardScript", triggerCard);
        return Build.Prefab(card);
    }

    static void BottomPanel(GameObject table)
    {
        GameObject panel = Build.Go("BottomPanel", table);
        Button timer = Build.Button(panel, "Timer");
        Text timerText = Build.Text(timer.gameObject, "Text");
        Slider progress = Build.Add<Slider>(Build.Go("Progress", timer.gameObject));
        Button help = Build.Button(panel, "Help");
        Button backCard = Build.Button(panel, "BackCard");
        Button trash = Build.Button(panel, "Trash");
        Build.Image(trash.gameObject, "Icon");
        GameObject avatar = Build.Go("Avatar", panel);
        AvatarGroupScript avatarGroup = Build.Add<AvatarGroupScript>(avatar, "avatarImage", Build.Image(avatar, "Picture"), "frameImage", Build.Image(avatar, "Frame"), "flagImage", Build.Image(avatar, "Flag"));
        GameObject crown = Build.Go("Crown", panel);
        Build.Add<Image>(crown).sprite = Build.Sprite("win_crown");
        crown.SetActive(false);

        // Every field is set in this one Add call. The sprites are new Sprite objects that carry
        // only a name, and the other values are objects built above, so the buttons and avatar
        // must exist before this call.
        DurakBottomPanel script = Build.Add<DurakBottomPanel>(panel,
            "smilesButton", Build.Button(panel, "Smiles").gameObject,
            "activeHelp", Build.Sprite("help_active"), "inActiveHelp", Build.Sprite("help_inactive"), "helpOn", Build.Sprite("help_on"),
            "activeBackCard", Build.Sprite("back_card_active"), "inActiveBackCard", Build.Sprite("back_card_inactive"),
            "myTimerGO", timer.gameObject, "progressSlider", progress, "progressAnimator", Build.Add<Animator>(timer.gameObject),
            "timerImage", timer.GetComponent<Image>(), "progressText", timerText,
            "attackProgress", Build.Sprite("progress_attack"), "targetProgress", Build.Sprite("progress_target"), "inActiveProgress", Build.Sprite("progress_inactive"),
            "backCardPriceGO", Price(backCard), "helpPriceGO", Price(help),
            "backCardButtonImage", backCard.GetComponent<Image>(), "helpButtonImage", help.GetComponent<Image>(),
            "showTrashCardsBtnGO", trash.gameObject, "leagueCoinScript", Build.Add<LeagueCoinScript>(Build.Go("LeagueCoin", panel)),
            "avatarGroupScript", avatarGroup, "countryFlagGO", avatarGroup.flagImage.gameObject, "winCrownGO", crown,
            "helpThrowCardButton", help, "backCardButton", backCard);
        // The trash button's click reaches ShowThrashCards by method name, so this string must
        // match the method's exact spelling.
        trash.onClick.AddPersistentListener(script, "ShowThrashCards");
    }

    static GameObject Price(Button button)
    {
        // Makes a price label under the button, hidden at start, and returns its GameObject for
        // the panel's price fields.
        GameObject price = Build.Go("Price", button.gameObject);
        Build.Text(price, "Text");
        price.SetActive(false);
        return price;
    }
}

public static partial class Prefabs
{
    /// <summary>
    /// Boot registers every public static Prefabs method whose name parses as a POPUP_TYPE member,
    /// so this method's name must match one of them.
    /// </summary>
    public static GameObject TRASH_CARDS()
    {
        GameObject popup = Build.Root("TrashCardsPopup");
        Build.Text(popup, "Title", "БИТЫЕ КАРТЫ");
        GameObject item = Build.Root("CardItem");
        Build.Add<Text>(item);
        // The item prefab is a Text root, and its Text component, not its GameObject, fills
        // itemPrefab.
        TrashCardsPopupScript script = Build.Add<TrashCardsPopupScript>(popup, "content", Build.Go("Cards", popup).transform, "itemPrefab", Build.Prefab(item).GetComponent<Text>());
        // The OK button calls ClosePopup by method name.
        Build.Button(popup, "Close", "OK").onClick.AddPersistentListener(script, "ClosePopup");
        return Build.Prefab(popup);
    }
}
