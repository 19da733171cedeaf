using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads each sprite URL once, keeps the sprite and hands it to every target that asks.
/// </summary>
public class SpritesManager
{
    private static SpritesManager instance;
    private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, List<ComponentSpriteScript>> waiting = new Dictionary<string, List<ComponentSpriteScript>>();

    public static SpritesManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SpritesManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// A kept sprite goes to the target at once; otherwise the target waits for the load, which
    /// starts with the first request of the URL. A null target only loads.
    /// </summary>
    public void GetSprite(string url, ComponentSpriteScript target)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        Sprite sprite;
        if (sprites.TryGetValue(url, out sprite))
        {
            if (target != null)
            {
                target.SetSprite(sprite);
            }
            return;
        }
        List<ComponentSpriteScript> targets;
        if (!waiting.TryGetValue(url, out targets))
        {
            targets = new List<ComponentSpriteScript>();
            waiting[url] = targets;
            QueueCoroutineManager.Instance.RunNow(Load(url));
        }
        targets.Add(target);
    }

    private IEnumerator Load(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        Texture2D texture = www.texture;
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprites[url] = sprite;
        List<ComponentSpriteScript> targets = waiting[url];
        waiting.Remove(url);
        foreach (ComponentSpriteScript target in targets)
        {
            if (target != null)
            {
                target.SetSprite(sprite);
            }
        }
    }
}
