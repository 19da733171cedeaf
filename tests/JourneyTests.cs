/*
 * Drives the journey slots screen through its whole lifecycle. Each test starts the host, loads
 * the JOURNEY scene and feeds it server messages built from one JSON view, then clicks, holds or
 * advances time. Afterwards it checks the shown texts, the root Animator's triggers, the reel
 * state and the requests the server received. Send converts the single-quoted JSON to double
 * quotes and runs three frames so the screen has applied the message before any assert. Requests
 * counts received requests by command and, when given, by exact payload.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class JourneyTests
{
    /// <summary>
    /// One reel of four sectors with ids 0 to 3 in order. Only the cherry sector carries a chains
    /// count, which the first test raises from 1 to 2 on reel 0 alone.
    /// </summary>
    const string ReelJson = "{'sectors':[{'sectorId':0,'url':'cherry','chains':1},{'sectorId':1,'url':'bell'},{'sectorId':2,'url':'seven'},{'sectorId':3,'url':'bar'}]}";

    // Later keys replace earlier ones.
    static string View(string more = "")
    {
        // Balance 1234567 is expected as 1,234,567 with group separators. Level progress 30 of 120
        // is what the first test reads as 25.00 %, since 30 / 120 = 0.25.
        return "{'journeyIsActive':true,'balance':1234567,'currentBet':100,'availableBets':[10,20,50,100,200,500,1000],"
            + "'levelQuestCurrentProgress':30,'levelQuestMaxProgress':120,'spinTime':0.5,'spinAudioUrl':'spin',"
            + "'vaultQuest':{'currentProgress':1,'maxProgress':10},'payTable':[{'url':'seven','prize':1500}],"
            + "'products':[{'count':5000,'price':'$1'}],'levelQuestDescription':'Собери','reels':[" + ReelJson + "," + ReelJson + "," + ReelJson + "]" + more + "}";
    }

    static void Send(string command, string more = "")
    {
        // The host command is the verb, the message's enum name and its JSON body, all on one
        // line.
        Host.Run("send JOURNEY_COMMAND." + command + " " + View(more).Replace('\'', '"'));
        EngineHost.Frame(3);
    }

    static void Open(string more = "")
    {
        TestHost.Start();
        Host.Run("scene JOURNEY");
        Send("JOURNEY_GET_SLOTS", more);
    }

    /// <summary>
    /// Paths are relative to Journey/Slots. An empty path loses its trailing slash and returns the
    /// root itself, which holds the screen's Animator.
    /// </summary>
    static GameObject Go(string path) { return EngineHost.Find(("Journey/Slots/" + path).TrimEnd('/')); }
    static string Text(string path) { return Go(path).GetComponent<Text>().text; }
    /// <summary>
    /// Trigger names fired on the root Animator, in order. Tests look here for CloseSlots, BigWin,
    /// Vault and CloseSlotsFireworks.
    /// </summary>
    static List<string> Triggers() { return Go("").GetComponent<Animator>().triggers; }
    static JourneySlotsReel Reel(int i) { return Go("Reels/Reel" + i).GetComponent<JourneySlotsReel>(); }

    static int Requests(JOURNEY_COMMAND command, string data = null)
    {
        // The short sleep lets requests still in flight reach the server before they are counted.
        // A null data matches any payload.
        System.Threading.Thread.Sleep(100);
        return Host.server.Received.Count(r => r.command == (int)command && (data == null || r.data == data));
    }

    static void Play() { EngineHost.Click(Go("PlayButton")); }

    [Fact]
    public void OpensWithTheSlotDataAndClosesWhenTheJourneyEnds()
    {
        Open();
        Assert.Equal("1,234,567", Text("Balance"));
        Assert.Equal("100", Text("Bet/Text"));
        Assert.Equal("0", Text("PlayButton/FreeSpins/Count"));
        // With no time left given, the timer label shows the quest progress as a percentage.
        Assert.Equal("25.00 %", Text("LevelQuestTimer"));
        Assert.Equal(30, Go("LevelProgress").GetComponent<Slider>().value);
        Transform sectors = Go("Reels/Reel2/Sectors").transform;
        // Reel 2's sector images follow the reel data order, each sprite named after its sector's
        // url.
        Assert.Equal(new[] { "cherry", "bell", "seven", "bar" }, Enumerable.Range(0, 4).Select(i => sectors.GetChild(i).GetComponent<Image>().sprite.name));
        Image chain = Go("Reels/Reel0/Chains").transform.GetChild(0).Find("Current").GetComponent<Image>();
        Assert.Equal("chains1", chain.sprite.name);
        // A new count fades in, then stays on Current, where the next fade starts from.
        Send("JOURNEY_GET_SLOTS", ",'reels':[" + ReelJson.Replace("'chains':1", "'chains':2") + "," + ReelJson + "," + ReelJson + "]");
        // After one second the new count has faded in on Current and sits at full alpha.
        EngineHost.Advance(1);
        Assert.Equal(("chains2", 1f), (chain.sprite.name, chain.color.a));

        // 61000 milliseconds shows as 00:01:01, replacing the percentage.
        Send("JOURNEY_GET_SLOTS", ",'levelQuestTimeLeft':61000");
        Assert.Equal("00:01:01", Text("LevelQuestTimer"));

        // An inactive journey fires CloseSlots and sends exactly one GET_JOURNEY request.
        Send("JOURNEY_GET_SLOTS", ",'journeyIsActive':false");
        Assert.Contains("CloseSlots", Triggers());
        Assert.Equal(1, Requests(JOURNEY_COMMAND.GET_JOURNEY));
    }

    [Fact]
    public void BetStepsToTheEndsBroadcastsAndRepeatsWhileHeld()
    {
        Open();
        List<int> bets = new List<int>();
        Messenger<int>.AddListener(JOURNEY_EVENT.JOURNEY_SLOTS_BET_CHANGED, bets.Add, Go(""));
        // One click steps one entry down availableBets, from 100 to 50, and plays the button click
        // sound exactly once.
        EngineHost.Click(Go("Bet/Lower"));
        Assert.Equal("50", Text("Bet/Text"));
        Assert.Single(EngineHost.Find("Audio").GetComponent<AudioSource>().oneShots, c => c == AudioScript.Instance.ButtonClick);

        // Holding Lower for a second keeps stepping, 50 to 20 to 10. At the bottom of the list the
        // button stops being interactable.
        EngineHost.PointerDown(Go("Bet/Lower"));
        EngineHost.Advance(1f);
        Assert.Equal("10", Text("Bet/Text"));
        Assert.False(Go("Bet/Lower").GetComponent<Button>().interactable);
        EngineHost.PointerUp(Go("Bet/Lower"));

        EngineHost.PointerDown(Go("Bet/Higher"));
        EngineHost.Advance(1.5f);
        EngineHost.PointerUp(Go("Bet/Higher"));
        // Every step broadcasts the new bet: 50 from the click, then 20 and 10 while held. Holding
        // Higher for 1.5 s then walks from 10 up to 1000, where Higher disables.
        Assert.Equal(new[] { 50, 20, 10, 20, 50, 100, 200, 500, 1000 }, bets);
        Assert.False(Go("Bet/Higher").GetComponent<Button>().interactable);
    }

    [Fact]
    public void HoldingRepeatsAfterATapReachedTheTop()
    {
        // Starting at 500, the tap reaches 1000, the top. Holding Lower afterwards must still
        // repeat, walking down to 20 within 0.9 s.
        Open(",'currentBet':500");
        EngineHost.Click(Go("Bet/Higher"));
        EngineHost.Frame(1);
        EngineHost.PointerDown(Go("Bet/Lower"));
        EngineHost.Advance(0.9f);
        EngineHost.PointerUp(Go("Bet/Lower"));
        Assert.Equal("20", Text("Bet/Text"));
    }

    [Fact]
    public void SpinDeductsTheBetStopsTheReelsOnTheRewardAndShowsTheWin()
    {
        Open();
        // Play takes the bet off the balance at once, 1,234,567 - 100 = 1,234,467, and sends the
        // spin with the bet as its payload.
        Play();
        Assert.Equal("1,234,467", Text("Balance"));
        Assert.Equal(1, Requests(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN, "{\"bet\":100}"));

        Send("JOURNEY_SLOTS_SPIN", ",'balance':1235067,'spinReward':{'winSectorIds':[3,2,1],'winPrize':600,'lines':[2],'winSectors':[1,4,7]}");
        Assert.True(EngineHost.RunUntil(() => !Reel(0).spinning));
        Assert.True(Reel(1).spinning && Reel(2).spinning);
        Assert.True(EngineHost.RunUntil(() => Text("Win") == "600"));
        Assert.True(Go("Lines/Line2").activeSelf);
        Assert.False(Go("Lines/Line1").activeSelf);
        // Row 2 is the middle row: the reward sector of each reel plays its win animation.
        for (int i = 0; i < 3; i++)
        {
            // The win sector ids 3, 2, 1 are also the child indexes, because the sectors are laid
            // out by id. So reel i plays child 3 - i.
            Transform played = Go("Reels/Reel" + i + "/Sectors").transform.GetChild(3 - i);
            Assert.Equal(new[] { "Win" }, played.GetComponent<Animation>().played);
        }
        Assert.Contains(JourneyAudio.Instance.JourneySlotWin, EngineHost.Find("Audio").GetComponent<AudioSource>().oneShots);
    }

    [Fact]
    public void BigWinWaitsForItsAnimationAndTooLittleBalanceOpensTheTokensWindow()
    {
        // A balance of 150 covers exactly one bet of 100, and the reply leaves 50.
        Open(",'balance':150");
        Play();
        Send("JOURNEY_SLOTS_SPIN", ",'balance':50,'spinReward':{'winSectorIds':[0,0,0],'winPrize':0,'lines':[],'bigWin':true,'winSectors':[]}");
        // BigWin fires after the reels stop. Until its animation finishes, Play sends no further
        // spin.
        EngineHost.Advance(4f);
        Assert.Contains("BigWin", Triggers());
        Assert.Equal("50", Text("Balance"));
        Play();
        Assert.Equal(1, Requests(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN));

        // FinishSpinning is called as the animation would call it. Now 50 is below the 100 bet, so
        // Play opens LackOfTokens, which shows each product as count — price, and sends no
        // request.
        Host.Run("call Journey/Slots FinishSpinning");
        Play();
        Assert.True(Go("LackOfTokens").activeSelf);
        Assert.Equal("5,000 — $1", Text("LackOfTokens/Item0"));
        Assert.Equal(1, Requests(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN));
    }

    [Fact]
    public void HeldPlayChainsTheNextSpinUntilReleasedAndALongSwipeDownSpins()
    {
        const string reward = ",'spinReward':{'winSectorIds':[0,0,0],'lines':[],'winSectors':[]}";
        TestHost.Start();
        Host.Run("scene JOURNEY");
        // Held while the first data loads: the spin starts, with its sound, once the data is shown.
        Host.Run("send JOURNEY_COMMAND.JOURNEY_GET_SLOTS " + View().Replace('\'', '"'));
        EngineHost.PointerDown(Go("PlayButton"));
        // Held for 1.2 s, the press sends one spin and sets the clip named by spinAudioUrl.
        EngineHost.Advance(1.2f);
        Assert.Equal(1, Requests(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN));
        Assert.Equal("spin", EngineHost.Find("Audio").GetComponent<AudioSource>().clip.name);
        Send("JOURNEY_SLOTS_SPIN", reward);
        // With the button still held, the reply and 5 s chain a second spin without another press.
        EngineHost.Advance(5f);
        Assert.Equal(2, Requests(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN));
        EngineHost.PointerUp(Go("PlayButton"));
        Send("JOURNEY_SLOTS_SPIN", reward);
        EngineHost.Advance(5f);
        // After release, the second reply ends the chain and the count stays at 2.
        Assert.Equal(2, Requests(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN));

        Open(",'freeSpins':3");
        // A drag from 500 down to 200 (300 units) does not spin, while 900 to 300 (600 units)
        // does.
        Swipe(500, 200);
        Assert.Equal(0, Requests(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN));
        Swipe(900, 300);
        Assert.Equal(1, Requests(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN));
        // A free spin leaves the balance and keeps the bet fixed.
        Assert.Equal("1,234,567", Text("Balance"));
        Assert.False(Go("Bet/Higher").GetComponent<Button>().interactable);
    }

    static void Swipe(float from, float to)
    {
        // Raw pointer events carry only a y position, so the swipe area judges the swipe by those
        // two values.
        EngineHost.Pointer<UnityEngine.EventSystems.IPointerDownHandler>(Go("SwipeArea"), (h, e) => { e.position = new Vector2(0, from); h.OnPointerDown(e); });
        EngineHost.Pointer<UnityEngine.EventSystems.IPointerUpHandler>(Go("SwipeArea"), (h, e) => { e.position = new Vector2(0, to); h.OnPointerUp(e); });
    }

    [Fact]
    public void AFullVaultPlaysResetsAndHoldsTheNextUpdateUntilItsAnimationEnds()
    {
        // A full vault (10 of 10) requests the reset at once but fires Vault only after a delay
        // under 1.2 s.
        Open(",'vaultQuest':{'currentProgress':10,'maxProgress':10}");
        Assert.Equal(1, Requests(JOURNEY_COMMAND.JOURNEY_RESET_VAULT_QUEST));
        Assert.DoesNotContain("Vault", Triggers());
        EngineHost.Advance(1.2f);
        Assert.Contains("Vault", Triggers());

        // While the vault animation is pending, a new update is held back. OnVaultAnim releases
        // it, and then the balance of 999 and the vault's 1 / 10 appear.
        Send("JOURNEY_GET_SLOTS", ",'balance':999");
        Assert.Equal("1,234,567", Text("Balance"));
        Host.Run("call Journey/Slots OnVaultAnim");
        EngineHost.Frame(3);
        Assert.Equal("999", Text("Balance"));
        Assert.Equal("1 / 10", Text("Vault/Progress"));
    }

    [Fact]
    public void ALevelRewardClosesWithFireworksAndTheQuestTimerAsksForNewSlots()
    {
        // A quest timer of 1000 ms running out asks for the slot data again within 2.5 s.
        Open(",'levelQuestTimeLeft':1000");
        EngineHost.Advance(2.5f);
        Assert.Equal(1, Requests(JOURNEY_COMMAND.JOURNEY_GET_SLOTS));

        JourneyLevelRewardView reward = null;
        // The closing event hands the level reward view to listeners registered on Journey.
        Messenger<JourneyLevelRewardView>.AddListener(JOURNEY_EVENT.JOURNEY_SLOTS_CLOSING, r => reward = r, EngineHost.Find("Journey"));
        Send("JOURNEY_GET_SLOTS", ",'levelReward':{}");
        Assert.Contains("CloseSlotsFireworks", Triggers());
        // Neither Play during the close nor OnSlotsClosing sends a spin or GET_JOURNEY.
        Play();
        Host.Run("call Journey/Slots OnSlotsClosing");
        Assert.NotNull(reward);
        Assert.Equal(0, Requests(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN) + Requests(JOURNEY_COMMAND.GET_JOURNEY));
    }

    [Fact]
    public void WindowsOpenFromTheirButtonsAndBackClosesThemBeforeTheScreen()
    {
        Open();
        EngineHost.Click(Go("PayTableButton"));
        // The pay table shows one row per payTable entry, with the prize grouped as 1,500. Unused
        // rows are hidden.
        Assert.Equal("1,500", Text("PayTable/Symbol0/Prize"));
        Assert.Equal("seven", Go("PayTable/Symbol0").GetComponent<Image>().sprite.name);
        Assert.False(Go("PayTable/Symbol1").activeSelf);
        // Back closes the open popup first, leaving the screen and its triggers alone.
        Host.Run("call PopupManager BackAction");
        Assert.False(Go("PayTable").activeSelf);

        EngineHost.Click(Go("QuestInfoButton"));
        Assert.Equal("Собери", Text("QuestInfo/Description"));
        Host.Run("call PopupManager BackAction");
        Assert.False(Go("QuestInfo").activeSelf);
        Assert.Empty(Triggers());

        // With no popup open, Back closes the screen and sends GET_JOURNEY once.
        Host.Run("call PopupManager BackAction");
        Assert.Equal(new[] { "CloseSlots" }, Triggers());
        Assert.Equal(1, Requests(JOURNEY_COMMAND.GET_JOURNEY));
        // After the connection drops, a second trigger is fired.
        Host.server.DropClients();
        Assert.True(EngineHost.RunUntil(() => Triggers().Count == 2));
        // A closed screen leaves the back key alone.
        Host.Run("call Journey/Slots OnSlotsClosed");
        Host.Run("call PopupManager BackAction");
        Assert.Equal(2, Triggers().Count);
    }

    [Fact]
    public void AReopenedScreenSpinsAgain()
    {
        // After a close and reopen, the next data must let Play send a spin again.
        Open();
        Send("JOURNEY_GET_SLOTS", ",'journeyIsActive':false");
        Host.Run("call Journey/Slots OnSlotsClosing");
        Host.Run("call Journey/Slots OnSlotsClosed");
        Send("JOURNEY_GET_SLOTS");
        Play();
        Assert.Equal(1, Requests(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN));
    }
}
