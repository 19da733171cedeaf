using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for scripts that may be gone before their coroutine ends, on one object kept
/// across scenes.
/// </summary>
public class QueueCoroutineManager
{
    private static QueueCoroutineManager instance;
    private GameCoroutineRunner runner;

    public static QueueCoroutineManager Instance
    {
        get
        {
            if (instance == null || instance.runner == null)
            {
                GameObject go = new GameObject("QueueCoroutineManager");
                Object.DontDestroyOnLoad(go);
                instance = new QueueCoroutineManager { runner = go.AddComponent<GameCoroutineRunner>() };
            }
            return instance;
        }
    }

    /// <summary>
    /// Starts the coroutine at once; it runs up to its first yield before this returns.
    /// </summary>
    public Coroutine RunNow(IEnumerator routine)
    {
        return runner.StartCoroutine(routine);
    }
}
