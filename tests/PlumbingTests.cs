/*
 * Tests for the services that live across scenes: audio, settings kept in PlayerPrefs,
 * DataScript's handling of server user messages, the FPS counter, the action queue, the debug log
 * panel and tracker events. Most tests first call TestHost.Start, then act through EngineHost
 * frames and clicks or Host.Run commands. They then check component state, recorded one-shots, or
 * the requests in Host.server.Received. Several of these services keep static state, so some tests
 * reset or restore it before they finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Mycom.Tracker.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit does not run tests in the same collection in parallel, so every test here and in the other
/// "engine" classes shares one engine one test at a time.
/// </summary>
[Collection("engine")]
public class PlumbingTests
{
    /// <summary>
    /// Reads clip, loop, mute and the recorded oneShots of the single "Audio" object that the audio
    /// tests check.
    /// </summary>
    static AudioSource Source()
    {
        return EngineHost.Find("Audio").GetComponent<AudioSource>();
    }

    [Fact]
    public void AudioScriptPlaysOverLoopsMutesAndStopsWhenASceneLoads()
    {
        TestHost.Start();
        AudioScript audio = AudioScript.Instance;
        AudioSource source = Source();
        // A looping clip and a one-shot coexist, and the one-shot does not replace source.clip.
        audio.PlayLoop(audio.Win);
        audio.Play(audio.ButtonClick);
        Assert.True(source.isPlaying && source.loop);
        Assert.Same(audio.Win, source.clip);
        Assert.Equal(new[] { audio.ButtonClick }, source.oneShots);
        audio.Mute(true);
        Assert.True(source.mute);

        // Loading a scene stops playback but leaves the instance alive.
        SCENE.LOBBY.Load();
        Assert.False(source.isPlaying);

        // A second AudioScript built on another root must not take over Instance; the first one
        // stays the player.
        GameObject second = Build.Root("Audio2");
        Build.Add<AudioScript>(second, "source", Build.Add<AudioSource>(second));
        Build.Done(second);
        Assert.Same(audio, AudioScript.Instance);
        // The scene's copy goes with the next load; the kept one stays the player.
        SCENE.LOBBY.Load();
        Assert.Same(audio, AudioScript.Instance);
    }

    [Fact]
    public void ClickSoundsOnlyWhenTheButtonWasInteractableWhenPressed()
    {
        TestHost.Start();
        GameObject screen = Build.Root("Screen");
        Button button = Build.Button(screen, "Button");
        Build.Done(screen);
        AudioSource source = Source();

        // A click on a disabled button makes no sound.
        button.interactable = false;
        EngineHost.Click(button.gameObject);
        Assert.Empty(source.oneShots);

        button.interactable = true;
        // The listener disables the button during the click, yet the sound still plays, so the
        // check uses the state at press time.
        button.onClick.AddListener(() => button.interactable = false);
        EngineHost.Click(button.gameObject);
        Assert.Equal(new[] { AudioScript.Instance.ButtonClick }, source.oneShots);
    }

    [Fact]
    public void SettingsAreWrittenOnFirstStartAndOutliveARestart()
    {
        TestHost.Start();
        // Clearing prefs makes StartDataScript behave as on a first start and write defaults:
        // sound on, listener volume 1.
        PlayerPrefs.DeleteAll();
        StartDataScript();
        GameSettingsData defaults = DataScript.GetGameSettings();
        Assert.True(defaults.soundEnabled);
        Assert.Equal(1, AudioListener.volume);

        // Sound off is saved, the prefs are reloaded and the start runs again, so the values must
        // come back from storage; volume 0 follows soundEnabled false.
        DataScript.SaveGameSettings(false, false, true, true, true);
        PlayerPrefs.Reload();
        StartDataScript();
        GameSettingsData saved = DataScript.GetGameSettings();
        Assert.Equal(new[] { false, false, true, true, true },
            new[] { saved.soundEnabled, saved.notificationsEnabled, saved.suitOrderSuit, saved.trumpsOnRight, saved.helpForIdiotEnabled });
        Assert.Equal(0, AudioListener.volume);
        // Writes sound and notifications back on so later tests in the collection find sound
        // enabled.
        DataScript.SaveGameSettings(true, true, false, false, false);
    }

    /// <summary>What DataScript's static constructor does at a start (it runs once a process).</summary>
    static void StartDataScript()
    {
        // InitData must run before UpdateSettings. If a name changes, GetMethod returns null and
        // Invoke throws NullReferenceException.
        foreach (string step in new[] { "InitData", "UpdateSettings" })
        {
            typeof(DataScript).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }
    }

    [Fact]
    public void DataScriptTakesTheServersUserMessagesAndSendsFirstLobbyEnterOnce()
    {
        TestHost.Start();
        // Each "send" pushes one server message: GET_ID sets userId to 42 and USER_BANNED sets the
        // ban flag. CLIENT_SETTINGS with an empty object still yields non-null settings.
        Host.Run("send USER_COMMAND.GET_ID 42");
        Host.Run("send USER_COMMAND.USER_BANNED {\"banned\":true}");
        Host.Run("send USER_COMMAND.CLIENT_SETTINGS {}");
        Assert.Equal(42, DataScript.userId);
        Assert.True(DataScript.IsUserBanned);
        Assert.NotNull(DataScript.GetCurrentClientSettings());

        // LobbyLoaded is called twice after SetFirstLobbyLoad, and one stat action follows.
        // Waiting for a total of two requests with FIRST_ENTER_LOBBY first shows the repeat sent
        // nothing.
        DataScript.SetFirstLobbyLoad();
        DataScript.LobbyLoaded();
        DataScript.LobbyLoaded();
        UsersBuffer.SendStatUserAction(STAT_ACTION.SCENE_LOADED);
        Assert.True(EngineHost.RunUntil(() => Host.server.Received.Count == 2));
        Assert.Equal((int)USER_COMMAND.FIRST_ENTER_LOBBY, Host.server.Received[0].command);
        // The ban flag is static, so it is reset here to keep later tests from starting banned.
        Host.Run("send USER_COMMAND.USER_BANNED {\"banned\":false}");
    }

    [Fact]
    public void FpsAveragesOverItsIntervalAndPausesAroundSceneLoads()
    {
        // In a debug build the Fps text is visible. After 2.1 s it reads 30, compared at zero
        // decimal places.
        TestHost.Start(debugBuild: true);
        Text fps = EngineHost.Find("FpsCanvas/Fps").GetComponent<Text>();
        EngineHost.Advance(2.1f);
        Assert.Equal(30, float.Parse(fps.text), 0);
        // Resolution index 2 gives a 853×480 screen.
        Assert.Equal(new[] { 853, 480 }, Resolutions(2));

        // While SCENE_LOADING is true the frame count stays frozen across 10 frames.
        Messenger<bool>.Broadcast(POPUP_EVENT.SCENE_LOADING, true);
        int counted = Frames();
        EngineHost.Frame(10);
        Assert.Equal(counted, Frames());
        Messenger<bool>.Broadcast(POPUP_EVENT.SCENE_LOADING, false);
        // When loading ends the count resets to 0 and stays there for 0.9 s. It is counting again
        // by 1.1 s.
        EngineHost.Advance(0.9f);
        Assert.Equal(0, Frames());
        EngineHost.Advance(0.2f);
        Assert.True(Frames() > 0);
        EngineHost.Advance(2);
        Assert.Equal(30, float.Parse(fps.text), 0);

        // A non-debug start hides the Fps text.
        TestHost.Start();
        Assert.False(EngineHost.Find("FpsCanvas/Fps").activeSelf);
        // A scene's second copy goes with the next load; the kept one stays the controller.
        FpsController kept = FpsController.Instance;
        GameObject second = Build.Root("FpsCanvas2");
        Build.Add<FpsController>(Build.Go("FpsController", second), "infoTextObject", Build.Text(second, "Info").gameObject, "fpsTextObject", Build.Text(second, "Fps").gameObject);
        Build.Done(second);
        SCENE.LOBBY.Load();
        Assert.Same(kept, FpsController.Instance);
    }

    static int Frames()
    {
        // Reads the controller's non-public "frames" field by name, so renaming that field breaks
        // this helper.
        return (int)EngineHost.GetField(FpsController.Instance, "frames");
    }

    static int[] Resolutions(int index)
    {
        // Returns the screen size right after SetResolution applies the given index.
        FpsController.Instance.SetResolution(index);
        return new[] { Screen.width, Screen.height };
    }

    [Fact]
    public void ActionQueueRunsAKeysQueueAndRunsAtOnceWhileWaiting()
    {
        // The queue is static and this test skips TestHost.Start, so it clears every key first.
        // Actions wait per key until that key is executed, and running "a" leaves "b" pending.
        QueueActionManager.ClearAllActionQueue();
        List<int> ran = new List<int>();
        QueueActionManager.AddActionToQueue("a", () => ran.Add(1));
        QueueActionManager.AddActionToQueue("b", () => ran.Add(2));
        Assert.Empty(ran);
        Assert.True(QueueActionManager.ExecuteActionQueue("a"));
        Assert.Equal(new[] { 1 }, ran);
        Assert.False(QueueActionManager.IsEmptyActionQueue("b"));

        // On an empty "a" the call returns false and switches the key to running later additions
        // at once, which is why 3 runs immediately. ClearActionQueue ends that mode, so 4 waits
        // again.
        Assert.False(QueueActionManager.ExecuteActionQueueOrWaitAction("a", 1));
        QueueActionManager.AddActionToQueue("a", () => ran.Add(3));
        Assert.Equal(new[] { 1, 3 }, ran);
        QueueActionManager.ClearActionQueue("a");
        QueueActionManager.AddActionToQueue("a", () => ran.Add(4));
        Assert.Equal(new[] { 1, 3 }, ran);
    }

    [Fact]
    public void InADebugBuildLogLinesReachThePanelAndTheConsole()
    {
        // Console.Error is swapped only around the start and the log call. The finally restores it
        // even if Start throws.
        StringWriter console = new StringWriter();
        TextWriter before = Console.Error;
        Console.SetError(console);
        try
        {
            TestHost.Start(debugBuild: true);
            Debug.Log("hello panel");
        }
        finally
        {
            Console.SetError(before);
        }
        // The panel prefixes each line with its log type, here "Log: ".
        Assert.Contains("Log: hello panel", EngineHost.Find("DebugPanel/Log").GetComponent<Text>().text);
        Assert.Contains("hello panel", console.ToString());
    }

    [Fact]
    public void TrackingEventsFromTheServerReachTheTrackerAndAreFlushed()
    {
        TestHost.Start();
        // The tracker's records are static, so they are cleared before counting.
        MyTracker.events.Clear();
        // Both a user message and a purchase confirmation that carry an eventName become tracker
        // events, in arrival order, with their param map intact.
        Host.Run("send USER_COMMAND.SEND_TRACKING_EVENT {\"eventName\":\"level\",\"param\":{\"n\":\"3\"}}");
        Host.Run("send SHOP_COMMAND.PURCHASE_CONFIRM {\"eventName\":\"buy\",\"param\":{}}");
        Assert.Equal(new[] { "level", "buy" }, MyTracker.events.Select(e => e.Key));
        Assert.Equal("3", MyTracker.events[0].Value["n"]);
        Assert.Equal(2, MyTracker.flushed.Last());
        Assert.Equal("example-key", MyTracker.key);
    }
}
