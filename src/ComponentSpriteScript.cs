using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits beside an Image and takes the sprites that SpritesManager loads for it.
/// </summary>
public class ComponentSpriteScript : MonoBehaviour
{
    private Action onLoaded;

    private Image image
    {
        get { return GetComponent<Image>(); }
    }

    /// <summary>
    /// Shows the sprite, then runs the action set with SetAction once.
    /// </summary>
    public void SetSprite(Sprite sprite)
    {
        image.sprite = sprite;
        if (onLoaded != null)
        {
            Action action = onLoaded;
            onLoaded = null;
            action();
        }
    }

    /// <summary>
    /// The action runs when the next sprite arrives.
    /// </summary>
    public void SetAction(Action action)
    {
        onLoaded = action;
    }

    public float getImageAlpha()
    {
        return image.color.a;
    }

    public void setImageAlpha(float alpha)
    {
        Color c = image.color;
        image.color = new Color(c.r, c.g, c.b, alpha);
    }
}
