/*
 * One symbol on a reel, holding its view, a front and a back sprite, and next, the index of the
 * following sector in the reel's ring that SlotsReel uses while spinning. Blur and RefreshSprite
 * change its look through short alpha fades run as coroutines.
 */
using UnityEngine;
using System.Collections;

public class SlotsSector : MonoBehaviour
{
    public ComponentSpriteScript componentSprite;
    public ComponentSpriteScript backComponentSprite;
    public SlotSectorView view;
    public RectTransform rectTransform;
    public int next;

    public void Blur()
    {
        // The inactive art goes on the back sprite, which then fades in over the front.
        SpritesManager.Instance.GetSprite(view.inactiveUrl, backComponentSprite);
        StartCoroutine(blurAnim());
    }

    public void RefreshSprite(bool available)
    {
        StartCoroutine(RefreshAnim(available));
    }

    public void setView(SlotSectorView sectorView)
    {
        view = sectorView;
    }

    IEnumerator RefreshAnim(bool available)
    {
        float time = 0.5f;
        // Brings the front sprite back to full alpha within 0.5 s, then reloads both sprites for
        // the reel's state, undoing a blur.
        while (componentSprite.getImageAlpha() < 1)
        {
            componentSprite.setImageAlpha(componentSprite.getImageAlpha() + Time.deltaTime / time);
            yield return null;
        }
        string url = (available ? view.activeUrl : view.inactiveUrl);
        SpritesManager.Instance.GetSprite(url, componentSprite);
        SpritesManager.Instance.GetSprite(url, backComponentSprite);
    }

    IEnumerator blurAnim()
    {
        backComponentSprite.setImageAlpha(0);
        componentSprite.setImageAlpha(1);
        float time = 0;
        while (time < 0.5f)
        {
            // time × 2 maps 0–0.5 s onto alpha 0–1, crossfading front to back.
            backComponentSprite.setImageAlpha(time * 2);
            componentSprite.setImageAlpha(1 - time * 2);
            time += Time.deltaTime;
            yield return null;
        }
    }
}
