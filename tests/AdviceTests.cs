/*
 * Checks the lobby's tip banners by stepping EngineHost frames and reading which children of the
 * Advices object are active. The banners are fed by one START_BUNDLES_ADVICES message that names
 * four tips across two bundle links. Both tests build the same lobby through StartLobbyWithTips
 * and run in the engine collection, whose static engine and manager state they share.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DurakAssetBundle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class AdviceTests
{
    const string Tips = "{\"tips\":["
        + "{\"name\":\"cards\",\"viewTime\":2,\"bundleLink\":\"http://cdn/tips-a\"},"
        + "{\"name\":\"bonus\",\"viewTime\":1,\"bundleLink\":\"http://cdn/tips-b\"},"
        + "{\"name\":\"cards\",\"viewTime\":9,\"bundleLink\":\"http://cdn/tips-b\"},"
        + "{\"name\":\"friends\",\"viewTime\":1,\"bundleLink\":\"http://cdn/tips-a\"}]}";

    /// <summary>The active banners with their sprites, e.g. "Banner1:cards".</summary>
    static string Shown()
    {
        // Null means there is no Advices object at all, while an empty string means it exists with
        // no active banner; the ban test tells these two apart.
        GameObject advices = EngineHost.Find("Advices");
        return advices == null ? null : string.Join(",", EngineHost.AllObjects()
            .Where(go => go.activeInHierarchy && go.transform.parent == advices.transform)
            .Select(go => go.name + ":" + go.GetComponent<Image>().sprite?.name));
    }

    static void StartLobbyWithTips()
    {
        TestHost.Start();
        Host.Run("scene LOBBY");
        Host.Run("send USER_COMMAND.START_BUNDLES_ADVICES " + Tips);
    }

    [Fact]
    public void TipsFromTwoBundlesShowInTurnEachForItsViewTimeAndANewCopyStartsOnTheLastSprite()
    {
        // Clearing the manager's static instance makes Instance build a fresh one, so infos holds
        // only this test's bundle links.
        typeof(DurakAssetBundleManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        StartLobbyWithTips();
        List<KeyValuePair<string, int>> runs = new List<KeyValuePair<string, int>>();
        for (int i = 0; i < 190; i++)
        {
            string shown = Shown();
            // Counts consecutive frames that show the same banners. Blank frames neither add a run
            // nor end one, so the same banner on both sides of a gap counts as a single run.
            if (runs.Count > 0 && runs[runs.Count - 1].Key == shown)
                runs[runs.Count - 1] = new KeyValuePair<string, int>(shown, runs[runs.Count - 1].Value + 1);
            else if (shown != "")
                runs.Add(new KeyValuePair<string, int>(shown, 1));
            EngineHost.Frame();
        }

        Assert.Equal(new[] { "http://cdn/tips-a", "http://cdn/tips-b" },
            ((IDictionary)EngineHost.GetField(DurakAssetBundleManager.Instance, "infos")).Keys.Cast<string>().OrderBy(u => u));
        Assert.Equal(new[] { "Banner1:cards", "Banner2:bonus", "Banner1:friends", "Banner2:cards", "Banner1:bonus" },
            runs.Select(r => r.Key));
        // Runs two to four must last 30, 30 and 60 frames, each within one frame either way.
        Assert.All(new[] { 30, 30, 60 }.Zip(runs.Skip(1).Take(3), (frames, run) => run.Value - frames),
            diff => Assert.InRange(diff, -1, 1));

        Host.Run("scene LOBBY");
        Assert.Equal("Banner1:bonus", Shown());
    }

    [Fact]
    public void OnlyABanRemovesTheBannersAndForgetsTheLastSprite()
    {
        StartLobbyWithTips();
        EngineHost.Frame(3);
        Host.Run("send USER_COMMAND.USER_BANNED {\"banned\":false}");
        Assert.Equal("Banner1:cards", Shown());

        Host.Run("send USER_COMMAND.USER_BANNED {\"banned\":true}");
        Assert.Null(Shown());
        // The unban sent after this check keeps the ban from carrying into the next test on the
        // shared engine.
        Host.Run("scene LOBBY");
        Assert.Equal("", Shown());
        Host.Run("send USER_COMMAND.USER_BANNED {\"banned\":false}");
    }
}
