/*
 * Drives one item cell on a chest-opening result screen. InitItems fills the background, count
 * text and "available" marker, and may also set the item up as a duplicate that carries a
 * compensation prize. ShowItem, HideItem and ShowDuplicate only fire Animator triggers. The
 * private methods then flip itemHided and endShowDuplicate and swap in the duplicate visuals, and
 * callers read those properties.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenChestResultItemScript : MonoBehaviour {
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private Text countText;

    [SerializeField]
    private ComponentSpriteScript componentSpriteScript;

    [SerializeField]
    private GameObject availableImageGO;

    [SerializeField]
    private Sprite duplicateSprite;

    [SerializeField]
    private Animator anim;

    private Sprite defaultBackground;

    private bool duplicate = false;
    private string duplicateCount = string.Empty;
    private string prizeUrl = string.Empty;

    public bool itemHided { get; private set; }
    public bool endShowDuplicate { get; private set; }


    public void InitItems(Sprite backgroundSprite, string countText, ItemView compensation)
    {

        if (compensation != null)
        {
            // Taken before backgroundSprite is applied further down, so it keeps the prefab's own
            // background for SetDuplicateItemsTrigger to restore.
            defaultBackground = backgroundImage.sprite;
            SpritesManager.Instance.GetSprite(compensation.url, null);
            duplicateCount = compensation.itemDescription;
            prizeUrl = compensation.url;
            availableImageGO.GetComponent<Image>().sprite = duplicateSprite;
            duplicate = true;
            endShowDuplicate = false;
        }

        itemHided = true;

        if (backgroundSprite != null)
            backgroundImage.sprite = backgroundSprite;

        this.countText.text = countText;

        // An empty count string marks the item as available: the count text is hidden and the
        // marker image is shown instead.
        var isAvailable = countText.Length == 0;

        this.countText.gameObject.SetActive(!isAvailable);

        availableImageGO.SetActive(isAvailable);
    }

    public void ShowItem()
    {
        anim.SetTrigger("Show");
    }

    public void HideItem()
    {
        anim.SetTrigger("Hide");
    }

    public void ShowDuplicate()
    {
        anim.SetTrigger("Duplicate");
    }

    private void EndShowItemTrigger()
    {
        itemHided = false;
    }

    private void EndHideItemTrigger()
    {
        itemHided = true;
    }

    public ComponentSpriteScript GetComponentSpriteScript()
    {
        return componentSpriteScript;
    }

    /// <summary>
    /// Turns the cell into the compensation view. It puts back the saved background, loads the
    /// prize sprite into componentSpriteScript, shows the stored description as the count and hides
    /// the marker.
    /// </summary>
    private void SetDuplicateItemsTrigger()
    {
        if (defaultBackground != null)
            backgroundImage.sprite = defaultBackground;

        if (prizeUrl.Length > 0)
            SpritesManager.Instance.GetSprite(prizeUrl, componentSpriteScript);

        countText.gameObject.SetActive(true);
        countText.text = duplicateCount;

        availableImageGO.SetActive(false);
    }

    private void EndShowDuplicateTrigger()
    {
        endShowDuplicate = true;
    }

    public bool IsDuplicateItem()
    {
        return duplicate;
    }
}
