using System;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes the scripts load by name.
/// </summary>
public enum SCENE
{
    LOBBY,
    SLOT_MINI_GAME
}

public static class SceneExtensions
{
    /// <summary>
    /// Announces the load with SCENE_LOADING true, loads the scene, announces its end with false,
    /// then runs onLoaded.
    /// </summary>
    public static void Load(this SCENE scene, Action onLoaded = null)
    {
        Messenger<bool>.Broadcast(POPUP_EVENT.SCENE_LOADING, true);
        SceneManager.LoadScene(scene.ToString());
        Messenger<bool>.Broadcast(POPUP_EVENT.SCENE_LOADING, false);
        if (onLoaded != null)
        {
            onLoaded();
        }
    }

    public static bool CheckActive(this SCENE scene)
    {
        return SceneManager.GetActiveScene().name == scene.ToString();
    }
}
