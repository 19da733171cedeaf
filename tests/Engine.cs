using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test that runs the engine stand-in (static state) belongs to this one collection, so
/// none of them run in parallel.
/// </summary>
[CollectionDefinition("engine")]
public class EngineCollection
{
}

public static class TestHost
{
    /// <summary>The example's start, with settings in a file of the tests' own.</summary>
    public static void Start(bool debugBuild = false)
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId + ".prefs.json");
        Host.Start(debugBuild);
    }

    /// <summary>The text an object shows.</summary>
    public static string TextAt(string path)
    {
        return EngineHost.Find(path).GetComponent<Text>().text;
    }
}
