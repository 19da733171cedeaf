/*
 * Drives the slot mini-game scene through JSON views built by helper methods. Open resets static
 * state, loads the scene and answers its request. It also wires static counters to SCENE_LOADED,
 * BLOCK_CLICKS unblocks and exception log lines. Tests then spin with armed "reply" answers, drop
 * and restore the link, and check texts, sprites, animations and the requests that
 * Host.server.Received counts per command.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The slot mini-game scene of the example against the server stand-in: open, spin, timer,
/// lost link and the buttons.
/// </summary>
[Collection("engine")]
public class SlotsTests
{
    /// <summary>
    /// Awards 12500, shown as "12K", with one winning sector id for each of the three reels.
    /// </summary>
    const string Reward = "{\"totalReward\":12500,\"winSectors\":[3,5,1]}";

    /// <summary>
    /// Builds six sectors with ids 1 to 6, each with active sprite "sN" and inactive "sN_off". An
    /// unavailable reel shows a locker with the "lock" sprite and rank "10".
    /// </summary>
    static string Reel(bool available)
    {
        string sectors = string.Join(",", Enumerable.Range(1, 6).Select(i =>
            "{\"sectorId\":" + i + ",\"activeUrl\":\"s" + i + "\",\"inactiveUrl\":\"s" + i + "_off\"}"));
        return "{\"available\":" + (available ? "true" : "false") + ",\"requiredUrl\":\"lock\",\"requiredRank\":\"10\",\"sectors\":[" + sectors + "]}";
    }

    /// <summary>
    /// The third reel is always unavailable. Progress is 8 of 10 with delta 3, and timer is in
    /// milliseconds, so 5000 shows as "00:00:05".
    /// </summary>
    static string View(int spins, long timer = 0)
    {
        return "{\"timer\":" + timer + ",\"spinCount\":" + spins + ",\"currentProgress\":8,\"progressDelta\":3,\"maxProgress\":10," +
            "\"upgradePoints\":5,\"upgradePointsReward\":2,\"paidSpinPrice\":50,\"spinTime\":0.5,\"spinSpeed\":3,\"reels\":[" +
            Reel(true) + "," + Reel(true) + "," + Reel(false) + "]}";
    }

    /// <summary>
    /// Static so the listener lambdas added in Open can update them; Open zeroes them on each call.
    /// </summary>
    static int sceneLoaded, clicksUnblocked, exceptions;

    /// <summary>Loads the scene and answers its request with the view.</summary>
    static void Open(string view)
    {
        TestHost.Start();
        // A fresh game: no view and no sprites kept from an earlier test.
        SlotsController.currentView = null;
        typeof(SpritesManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        sceneLoaded = clicksUnblocked = exceptions = 0;
        // Counts only log lines of type Exception, so a spin or drop that throws shows up in the
        // final asserts.
        Application.logMessageReceived += (text, stack, type) => exceptions += type == LogType.Exception ? 1 : 0;
        Host.Run("scene SLOT_MINI_GAME");
        // The owner survives scene loads, keeping the two listeners subscribed after the slot
        // scene loads.
        GameObject owner = new GameObject("Listeners");
        Object.DontDestroyOnLoad(owner);
        // SCENE_LOADED counts 1, or 100 when some sector still lacks its sprite.
        Messenger.AddListener(POPUP_EVENT.SCENE_LOADED, () =>
            sceneLoaded += Go("Reels").GetComponentsInChildren<SlotsSector>().All(c => c.componentSprite.GetComponent<Image>().sprite != null) ? 1 : 100, owner);
        // Counts only BLOCK_CLICKS broadcasts that unblock.
        Messenger<bool>.AddListener(POPUP_EVENT.BLOCK_CLICKS, b => clicksUnblocked += b ? 0 : 1, owner);
        Host.Run("send MINI_GAMES_COMMAND.SLOT_MINI_GAME " + view);
        // Three frames let the answered view be applied before a test checks it.
        EngineHost.Frame(3);
    }

    static GameObject Go(string path) { return EngineHost.Find("Slots/" + path); }
    static string Text(string path) { return Go(path).GetComponent<Text>().text; }
    static Button Play() { return Go("PlayButton").GetComponent<Button>(); }
    static SlotsSector[] Sectors(int reel) { return Go("Reels/Reel" + reel).GetComponentsInChildren<SlotsSector>(); }

    /// <summary>
    /// Counts received requests whose command matches, across the whole test.
    /// </summary>
    static int Requests(MINI_GAMES_COMMAND command)
    {
        return Host.server.Received.Count(r => r.command == (int)command);
    }

    static bool WaitFor(MINI_GAMES_COMMAND command, int count = 1)
    {
        return EngineHost.RunUntil(() => Requests(command) >= count, 20);
    }

    [Fact]
    public void OpeningFillsReelsProgressSpinsPriceAndTimerThenAnnouncesTheLoad()
    {
        // Zero spins leaves play off and the wheels locker on. 5000 ms shows as "00:00:05", and
        // reel 2 shows inactive sprites and its rank locker. sceneLoaded 1 means every sector had
        // a sprite when SCENE_LOADED fired.
        Open(View(0, 5000));
        Assert.Equal(1, Requests(MINI_GAMES_COMMAND.SLOT_MINI_GAME));
        Assert.Equal(new[] { "s1", "s2", "s3", "s4", "s5", "s6" }, Sectors(0).Select(s => s.componentSprite.GetComponent<Image>().sprite.name));
        Assert.All(Sectors(2), s => Assert.EndsWith("_off", s.componentSprite.GetComponent<Image>().sprite.name));
        Assert.False(Go("Reels/Reel0/Locker").activeSelf);
        Assert.Equal("lock", Go("Reels/Reel2/Locker/Rank").GetComponent<Image>().sprite.name);
        Assert.Equal("10", Text("Reels/Reel2/Locker/RankText"));
        Assert.Equal(new[] { "8/10", "0", "50", "5", "00:00:05" },
            new[] { Text("Progress/Counter"), Text("PlayButton/Spins"), Text("BuySpinsButton/Price"), Text("UpgradePoints"), Text("Timer/Text") });
        Assert.False(Play().interactable);
        Assert.True(Go("WheelsLocker").activeSelf);
        Assert.Equal(1, sceneLoaded);
    }

    [Fact]
    public void SpinStopsEachReelOnItsPrizeShowsTheRewardAndClosesTheWheelsWithoutSpinsLeft()
    {
        Open(View(1));
        // The armed answer is used for the next SPIN_SLOT request. The spin count drops to 0 as
        // soon as play is clicked.
        Host.Run("reply MINI_GAMES_COMMAND.SPIN_SLOT " + Reward);
        Host.Run("click Slots/PlayButton");
        Assert.Equal("0", Text("PlayButton/Spins"));
        Assert.False(Play().interactable);

        Assert.True(WaitFor(MINI_GAMES_COMMAND.SPIN_ENDED));
        Assert.Equal(new[] { 1105, 1104, 1106 }, Host.server.Received.Select(r => r.command));
        // Current 8 + delta 3 is clamped at max 10, which adds the upgrade points reward.
        Assert.Equal("10/10", Text("Progress/Counter"));
        // Upgrade points 5 plus reward 2 gives 7, because progress hit its maximum.
        Assert.Equal("7", Text("UpgradePoints"));
        Assert.Equal("12K", Text("SpinReward"));
        int[] wins = { 3, 5, 1 };
        for (int i = 0; i < 3; i++)
        {
            // The sector resting at y = 0 holds the winning id. Only the two open reels play the
            // symbol animation.
            SlotsSector middle = Sectors(i).Single(s => s.rectTransform.localPosition.y == 0);
            Assert.Equal(wins[i], middle.view.sectorId);
            Assert.Equal(i < 2, middle.GetComponent<Animation>().played.Contains(SlotsController.SymbolAnimName));
        }
        // Neighbours of the winners on the open reels are blurred to their inactive sprites.
        Assert.Equal(new[] { 2, 4, 4, 6 }, new[] { 0, 1 }.SelectMany(i => Sectors(i))
            .Where(s => s.componentSprite.getImageAlpha() < 0.5f).Select(s => s.view.sectorId));
        // One unblock after the spin. With no spins left, the wheels close and the play locker
        // shows.
        Assert.Equal(1, clicksUnblocked);
        Assert.True(Go("WheelsLocker").activeSelf);
        Assert.Equal(SlotsController.SlotCloseAnimName, Go("WheelsLocker").GetComponent<Animation>().played.Last());
        Assert.True(Go("PlayButton/Locker").GetComponent<Image>().enabled);
        Assert.False(Play().interactable);
    }

    [Fact]
    public void TimerAsksAgainAtZeroAndNewSpinsOpenTheWheelsWithThePurchaseSoundOnlyWhenBought()
    {
        // A 2000 ms timer reaches zero by 2.1 s and triggers a second view request.
        Open(View(0, 2000));
        EngineHost.Advance(2.1f);
        Assert.True(WaitFor(MINI_GAMES_COMMAND.SLOT_MINI_GAME, 2));

        // Going from 0 to 3 spins after the timer opens the wheels and plays no purchase sound.
        // Going from 0 to 2 while the timer still runs does play it.
        Host.Run("send MINI_GAMES_COMMAND.SLOT_MINI_GAME " + View(3));
        EngineHost.Frame(30);
        Assert.Equal(SlotsController.SlotOpenAnimName, Go("WheelsLocker").GetComponent<Animation>().played.Last());
        Assert.True(Play().interactable);
        Assert.Equal("3", Text("PlayButton/Spins"));
        AudioSource source = EngineHost.Find("Audio").GetComponent<AudioSource>();
        Assert.DoesNotContain(SlotsAudio.Instance.SlotsBuySpins, source.oneShots);

        Host.Run("send MINI_GAMES_COMMAND.SLOT_MINI_GAME " + View(0, 60000));
        Host.Run("send MINI_GAMES_COMMAND.SLOT_MINI_GAME " + View(2, 60000));
        Assert.Contains(SlotsAudio.Instance.SlotsBuySpins, source.oneShots);
    }

    [Fact]
    public void LostLinkStopsTheSpinAndUnblocksClicksAndLoginAsksAgainForANewSpin()
    {
        Open(View(2));
        Host.Run("click Slots/PlayButton");
        Assert.True(WaitFor(MINI_GAMES_COMMAND.SPIN_SLOT));

        // Dropping the link mid-spin unblocks clicks once, and every reel stops spinning within a
        // second.
        Host.Run("drop");
        Assert.Equal(1, clicksUnblocked);
        EngineHost.Advance(1);
        Assert.All(Go("Reels").GetComponentsInChildren<SlotsReel>(), r => Assert.False((bool)EngineHost.GetField(r, "spinning")));

        // A login success asks for the view again, which makes the second SLOT_MINI_GAME request.
        Host.Run("send USER_COMMAND.LOGIN_SUCCESS");
        Assert.True(WaitFor(MINI_GAMES_COMMAND.SLOT_MINI_GAME, 2));
        Host.Run("reply MINI_GAMES_COMMAND.SPIN_SLOT " + Reward);
        Host.Run("send MINI_GAMES_COMMAND.SLOT_MINI_GAME " + View(2));
        Host.Run("click Slots/PlayButton");
        Assert.True(WaitFor(MINI_GAMES_COMMAND.SPIN_ENDED));
        Assert.Equal("12K", Text("SpinReward"));
        // The view had 2 spins, so one is left and play stays on after the reward.
        Assert.True(Play().interactable);
        Assert.Equal(0, exceptions);
        // A link lost between spins turns play off until the next view.
        Host.Run("drop");
        Assert.False(Play().interactable);

        // A link lost during the progress animation of a spin ends the animation.
        Host.Run("send USER_COMMAND.LOGIN_SUCCESS");
        Host.Run("send MINI_GAMES_COMMAND.SLOT_MINI_GAME " + View(2));
        Host.Run("click Slots/PlayButton");
        Host.Run("drop");
        EngineHost.Advance(2);
        Assert.Equal(0, exceptions);
    }

    [Fact]
    public void UpgradeAndBuyButtonsAskTheServerAndCloseGoesBackToTheLobby()
    {
        Open(View(1));
        Host.Run("click Slots/UpgradeButton");
        // Upgrade plays exactly one button click.
        Assert.Single(EngineHost.Find("Audio").GetComponent<AudioSource>().oneShots, c => c == AudioScript.Instance.ButtonClick);
        Host.Run("click Slots/BuySpinsButton");
        Assert.True(WaitFor(MINI_GAMES_COMMAND.BUY_SLOT_SPIN));
        // By the time the buy request arrives, exactly one SLOT_ITEM_INFO request has been
        // received.
        Assert.Equal(1, Requests(MINI_GAMES_COMMAND.SLOT_ITEM_INFO));

        // Closing returns to the lobby, removes the Slots root and clears the static view.
        Host.Run("click Slots/CloseButton");
        Assert.True(SCENE.LOBBY.CheckActive());
        Assert.Null(EngineHost.Find("Slots"));
        Assert.Null(SlotsController.currentView);
    }
}
