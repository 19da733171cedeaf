/*
 * Hands out one lazily made instance. Each GetAvatarGroup overload ends in the six-argument one,
 * which passes the picture, frame and flag to Fill. Fill skips a missing image or an empty URL.
 * Otherwise it asks SpritesManager to load the sprite into the image's ComponentSpriteScript,
 * adding that component when the image has none.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills avatar groups through SpritesManager, and knows the player's own avatar.
/// </summary>
public class AvatarManager
{
    private static AvatarManager instance;

    public static AvatarManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AvatarManager();
            }
            return instance;
        }
    }

    public string MyAvatarUrl { get; set; }
    public string MyFrameUrl { get; set; }
    public string MyFlagUrl { get; set; }

    public void GetAvatarGroup(AvatarView avatar, AvatarGroupScript group, bool addOutlineComponent)
    {
        GetAvatarGroup(avatar.avatarUrl, avatar.frameUrl, avatar.flagUrl, group, addOutlineComponent, 0);
    }

    public void GetAvatarGroup(string avatarUrl, string frameUrl, AvatarGroupScript group, bool addOutlineComponent)
    {
        // No flag URL is given, so the flag image is left as it is.
        GetAvatarGroup(avatarUrl, frameUrl, null, group, addOutlineComponent, 0);
    }

    public void GetAvatarGroup(string avatarUrl, string frameUrl, string flagUrl, AvatarGroupScript group, bool addOutlineComponent, int index)
    {
        Fill(group.avatarImage, avatarUrl);
        Fill(group.frameImage, frameUrl);
        Fill(group.flagImage, flagUrl);
    }

    private static void Fill(Image image, string url)
    {
        if (image == null || string.IsNullOrEmpty(url))
        {
            return;
        }
        ComponentSpriteScript target = image.GetComponent<ComponentSpriteScript>();
        if (target == null)
        {
            // The added target stays on the image, so later fills reuse it.
            target = image.gameObject.AddComponent<ComponentSpriteScript>();
        }
        SpritesManager.Instance.GetSprite(url, target);
    }
}
