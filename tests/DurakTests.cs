/*
 * Drives the DURAK scene through Host.Run text commands (scene, send, click, call, event, reply)
 * and EngineHost frame and time steps. It then reads the bottom panel, the hand cards, popups, the
 * banner and recorded sounds. Server messages go in as relaxed JSON, and requests the table sends
 * are read back from Host.server.Received. Several helpers wait with EngineHost.RunUntil instead
 * of a fixed number of frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DURAK_COMMAND;

[Collection("engine")]
public class DurakTests
{
    /// <summary>
    /// Popup is the spawned clone of the trash popup under PopupManager, which exists only once it
    /// has opened.
    /// </summary>
    const string Panel = "DurakTable/BottomPanel/", Hand = "DurakTable/Hand/", Banner = "DurakTable/Tips/Banner", Popup = "PopupManager/TrashCardsPopup(Clone)";
    const string Tip = "send DURAK_COMMAND.TEXT_MESSAGE ";

    static void StartTable() { TestHost.Start(); Host.Run("scene DURAK"); }
    static void Click(string name) => Host.Run("click " + Panel + name);
    static Button Btn(string name) => Get<Button>(Panel + name);
    static void Turn(string json) => Host.Run("send DURAK_COMMAND.USER_TURN " + json);
    static GameObject Find(string path) => EngineHost.Find(path);
    static T Get<T>(string path) => EngineHost.Find(path).GetComponent<T>();
    static Card CardOf(GameObject go) => CardManager.getInstance().getInstantinatedCard(go.GetInstanceID());
    static List<AudioClip> Sounds() => Get<AudioSource>("Audio").oneShots;
    /// <summary>
    /// Runs frames until the bottom panel's private endTime is zero, which the timer tests take as
    /// the countdown having ended; callers assert the result.
    /// </summary>
    static bool TimerEnds() => EngineHost.RunUntil(() => (long)EngineHost.GetField(Get<DurakBottomPanel>("DurakTable/BottomPanel"), "endTime") == 0);
    /// <summary>
    /// Waits until any received request carries this command code; it does not check that other
    /// requests are absent.
    /// </summary>
    static bool Sent(DURAK_COMMAND command) => EngineHost.RunUntil(() => Host.server.Received.Any(r => r.command == (int)command));

    /// <summary>
    /// Each row gives the action (empty for none), whether the game started, an optional state, the
    /// timer button's label and the request its click must send. A null request checks nothing
    /// about sending.
    /// </summary>
    [Theory]
    [InlineData("SKIP", true, null, "БИТО", END_TURN)]
    [InlineData("SKIP_CUMSHOT", true, null, "ПАС", END_ADDITIONAL_THROW)]
    [InlineData("TAKE_ON_HAND", true, null, "БЕРУ", GET_CARDS)]
    [InlineData("TAKE_ON_HAND", true, "ADDITIONAL_THROW_AFTER_ADD_ON_HANDS", "ВЗЯТЬ", GET_CARDS)]
    [InlineData("CONFIRM", false, null, "ГОТОВ ИГРАТЬ!", CONFIRMED_FROM_USER)]
    [InlineData("THROW", true, null, "МОЙ ХОД", null)]
    [InlineData("WAIT_CONFIRM_ANOTHER", false, null, "ГОТОВ!", null)]
    [InlineData("EMPTY_CARD", true, null, "ИГРА ЗАВЕРШЕНА", null)]
    [InlineData("", false, null, "ЖДЕМ ИГРОКОВ", null)]
    [InlineData("", true, "DEAL_CARDS", "РАЗДАЧА КАРТ", null)]
    [InlineData("SWAP_TARGET", true, null, "ХОД СОПЕРНИКА", null)]
    public void EachActionShowsItsLabelAndTheTimerButtonSendsItsRequest(string action, bool started, string state, string label, DURAK_COMMAND? request)
    {
        StartTable();
        // For example, SKIP, started and no state give {actions:['SKIP'],startGame:true}, and an
        // empty action gives actions:[].
        Turn("{actions:[" + (action == "" ? "" : "'" + action + "'") + "],startGame:" + (started ? "true" : "false") + (state == null ? "" : ",state:'" + state + "'") + "}");
        Assert.Equal(label, Get<Text>(Panel + "Timer/Text").text);
        Click("Timer");
        Assert.True(request == null || Sent(request.Value));
    }

    [Fact]
    public void TheTimerRunsDownFromTheLeftShareAndRemindsOnceAtAQuarter()
    {
        StartTable();
        Slider slider = Get<Slider>(Panel + "Timer/Progress");
        int vibrations = Handheld.vibrations;
        Turn("{actions:['SKIP'],startGame:true,timer:800,leftTimer:400}");
        // 400 left of 800 is a share of 0.5, which the slider must show within 0.3 to 0.5.
        Assert.InRange(slider.value, 0.3f, 0.5f);
        Assert.True(TimerEnds());
        Assert.Equal(0, slider.value);
        // Reaching a quarter vibrated once and played the reminder clip exactly once among the
        // one-shots.
        Assert.Equal(vibrations + 1, Handheld.vibrations);
        Assert.Single(Sounds(), AudioScript.Instance.PlayerReminder);

        // This turn starts at 80 of 400, a share of 0.2 that is already under a quarter, and the
        // vibration count must not grow.
        Turn("{actions:['SKIP'],startGame:true,timer:400,leftTimer:80}");
        Assert.True(TimerEnds());
        Assert.Equal(vibrations + 1, Handheld.vibrations);
    }

    [Fact]
    public void ANewGameAfterThePlayedOutHandShowsTheTurnTimerAgain()
    {
        StartTable();
        Turn("{actions:['EMPTY_CARD'],startGame:true}");
        Host.Run("event DURAK_EVENT.SET_DEFAULT_GAME");
        Turn("{actions:['SKIP'],startGame:true,timer:20000,leftTimer:5000}");
        Assert.Equal("progress_attack", Get<Image>(Panel + "Timer").sprite.name);
        // 5000 of 20000 leaves a share of 0.25.
        Assert.InRange(Get<Slider>(Panel + "Timer/Progress").value, 0.24f, 0.25f);
    }

    [Fact]
    public void GoldButtonsFollowTheTurnPricesShowAndTheTableEventsResetAndCrown()
    {
        StartTable();
        Turn("{actions:['SKIP'],startGame:true}");
        Turn("{actions:['THROW'],startGame:true,canBackCard:false,canTakeIdiotHelp:true}");
        Assert.Equal("help_active", Get<Image>(Panel + "Help").sprite.name);
        Assert.False(Btn("BackCard").interactable);
        Assert.True(Find(Panel + "Trash/Icon").activeSelf);
        Click("Timer");
        Click("Help");
        Assert.True(Sent(NEED_HELP));
        // Received holds only NEED_HELP, so neither the earlier SKIP turn nor the Timer click on
        // this THROW turn sent a request.
        Assert.Equal(new[] { (int)NEED_HELP }, Host.server.Received.Select(r => r.command));

        Turn("{actions:['THROW'],startGame:true,canBackCard:true,isIdiot:true}");
        Assert.Equal("help_on", Get<Image>(Panel + "Help").sprite.name);
        Assert.True(Btn("BackCard").interactable);

        Host.Run("call DurakTable/BottomPanel SetHelpPrice 7");
        Assert.Equal("7", Get<Text>(Panel + "Help/Price/Text").text);
        Host.Run("call DurakTable/BottomPanel SetHelpPrice 0");
        Assert.False(Find(Panel + "Help/Price").activeSelf);

        Host.Run("event DURAK_EVENT.ENABLE_WIN_CROWN true");
        Assert.True(Find(Panel + "Crown").activeSelf);
        // Resetting the game brings back the waiting label, turns off BackCard and Trash and hides
        // the trash icon.
        Host.Run("event DURAK_EVENT.SET_DEFAULT_GAME");
        Assert.Equal("ЖДЕМ ИГРОКОВ", Get<Text>(Panel + "Timer/Text").text);
        Assert.False(Btn("BackCard").interactable || Btn("Trash").interactable);
        Assert.False(Find(Panel + "Trash/Icon").activeSelf);
    }

    [Fact]
    public void TrashButtonAsksWaitsForTheAnswerAndQueuesThePopup()
    {
        StartTable();
        Turn("{actions:['THROW'],startGame:true}");
        Button trash = Btn("Trash");
        Click("Trash");
        Assert.True(Sent(TRASH_CARDS));
        // With no answer, the button stays off for about five seconds: still off at 4.8 s and on
        // again by 5.1 s.
        Assert.False(trash.interactable);
        EngineHost.Advance(4.8f);
        Assert.False(trash.interactable);
        EngineHost.Advance(0.3f);
        Assert.True(trash.interactable);

        // Once the reply is given, a click opens the popup, which lists each card as rank then
        // suit, with the rank _10 shown as 10.
        Host.Run("reply DURAK_COMMAND.TRASH_CARDS {cards:[{suit:'HEARTS',rank:'_10'},{suit:'CLUBS',rank:'KING'}]}");
        Click("Trash");
        Assert.True(EngineHost.RunUntil(() => Find(Popup) != null));
        Assert.Equal(new[] { "10 HEARTS", "KING CLUBS" },
            Find(Popup + "/Cards").GetComponentsInChildren<Text>().Select(t => t.text));
        // After the popup opens, the button is off for about three seconds: off at 2.8 s and on by
        // 3.1 s.
        EngineHost.Advance(2.8f);
        Assert.False(trash.interactable);
        EngineHost.Advance(0.3f);
        Assert.True(trash.interactable);
    }

    [Fact]
    public void DraggableMovesTurnsScalesResizesAndFadesTheCard()
    {
        StartTable();
        GameObject go = Find(Hand + "SPADES_6");
        Draggable card = go.GetComponent<Draggable>();
        Sprite face = Build.Sprite("ace");
        card.SetNewLocalPosition(new Vector3(0, 150, 0));
        card.SetNewEulerAngles(new Vector3(0, 0, 30));
        card.SetNewLocalScale(new Vector3(2, 2, 1));
        card.SetNewPivot(Vector2.zero);
        card.SetNewSize(new Vector2(50, 70));
        card.SetNewSprite(face);
        // Every target is set before the one second passes, so each change must be complete within
        // it. The bad card is tinted grey 0.35 at full alpha.
        card.SetBadCard();
        EngineHost.Advance(1);
        Assert.False(card.IsChanges());
        Assert.Equal(new Vector3(0, 150, 0), go.transform.localPosition);
        Assert.Equal(30, go.transform.eulerAngles.z, 2);
        Assert.Equal(new Vector3(2, 2, 1), go.transform.localScale);
        Assert.Equal(Vector2.zero, ((RectTransform)go.transform).pivot);
        Assert.Equal(new Vector3(50, 70, 0), go.GetComponentInChildren<TriggerCard>().BoxCollider.size);
        Assert.Same(face, go.GetComponent<Image>().sprite);
        Assert.Equal(new Color(0.35f, 0.35f, 0.35f, 1), go.GetComponent<Image>().color);

        card.SetNewPosition(new Vector3(-100, -100, 0));
        EngineHost.Advance(1);
        Assert.Equal(new Vector3(-100, -100, 0), go.transform.position);
        GameObject target = Find("DurakTable/Target");
        // While moving to a target, the card is parented under MovingCards; on arrival it becomes
        // the target's first child at local zero.
        card.SetNewTargetObject(target, Vector3.zero);
        Assert.Same(Find("DurakTable/MovingCards").transform, go.transform.parent);
        EngineHost.Advance(1);
        Assert.Same(target.transform, go.transform.parent);
        Assert.Equal(0, go.transform.GetSiblingIndex());
        Assert.Equal(Vector3.zero, go.transform.localPosition);
    }

    [Fact]
    public void DeckSpinHandsOverToAPendingAngleAndTheSharperStraightensTheCard()
    {
        StartTable();
        GameObject go = Find(Hand + "SPADES_6");
        Draggable card = go.GetComponent<Draggable>();
        go.transform.eulerAngles = new Vector3(0, 0, 90);
        // The spin starts from 90 degrees and hands over to the angle set while it runs, ending at
        // 20.
        card.RotateAnimation();
        card.SetNewEulerAngles(new Vector3(0, 0, 20));
        EngineHost.Advance(1);
        Assert.Equal(20, go.transform.eulerAngles.z, 2);
        Assert.False(card.IsChanges());

        bool ended = false;
        card.SetActionEndSharperAnimation(() => ended = true);
        card.ShowSharpAnimation();
        Assert.True(card.IsActiveSharpAnimation());
        EngineHost.Advance(0.5f);
        Assert.Equal(new Vector3(1.3f, 1.3f, 1.3f), go.transform.localScale);
        Assert.Equal(0, go.transform.eulerAngles.z, 2);
        // Calling End on the Sharper child runs the end callback and clears the active flag.
        Host.Run("call " + Hand + "SPADES_6/Sharper End");
        Assert.True(ended);
        Assert.False(card.IsActiveSharpAnimation());
    }

    [Fact]
    public void PointingAtAnInactiveCardOfTheHandFocusesItWhileNoCardMoves()
    {
        StartTable();
        GameObject six = Find(Hand + "SPADES_6"), queen = Find(Hand + "SPADES_QUEEN");
        Card sixCard = CardOf(six), queenCard = CardOf(queen);
        // With no card moving, pointing at a card focuses it. While MyCards.CanMove is set, the
        // queen is not focused; once it is cleared, pointing focuses the queen and unfocuses the
        // six.
        EngineHost.PointerEnter(six);
        Assert.True(sixCard.active);
        MyCards.Instance.CanMove = true;
        EngineHost.PointerEnter(queen);
        Assert.False(queenCard.active);
        MyCards.Instance.CanMove = false;
        EngineHost.PointerEnter(queen);
        Assert.True(queenCard.active && !sixCard.active);

        Card stranger = new Card();
        // A card made under MovingCards rather than in the hand is not focused by pointing.
        GameObject other = CardManager.getInstance().instantinateCard(stranger, queen, Find("DurakTable/MovingCards").transform);
        EngineHost.PointerEnter(other);
        Assert.False(stranger.active);
    }

    [Fact]
    public void ATableTipShowsWithTheWarningUntilItsAnimationEnds()
    {
        StartTable();
        Host.Run(Tip + "\"СТОЛ ЗАПОЛНЕН!\"");
        // The second tip arrives while the first is showing and does not replace its text; the
        // warning clip plays exactly once.
        Host.Run(Tip + "\"later\"");
        Assert.True(Find(Banner).activeSelf);
        Assert.Equal("СТОЛ ЗАПОЛНЕН!", Get<Text>(Banner + "/Text").text);
        Assert.Single(Sounds(), AudioScript.Instance.PlayerWarning);

        // Right after End the banner is hidden, and the next tip shows with its own text.
        Host.Run("call " + Banner + " End");
        Assert.False(Find(Banner).activeSelf);
        Host.Run(Tip + "\"next\"");
        Assert.Equal("next", Get<Text>(Banner + "/Text").text);
    }
}
