using UnityEngine;

/// <summary>
/// Each scene's objects, built in code as its scene file would hold them: a method per scene name.
/// </summary>
public static partial class Scenes
{
    public static void LOBBY()
    {
        Advice.Banners();
    }
}

/// <summary>
/// The popup prefabs on PopupManager: a method per POPUP_TYPE member.
/// </summary>
public static partial class Prefabs
{
}
