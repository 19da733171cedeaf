/*
 * Views holder for one news card. It finds the card's NewsPreviewScript, ContentSizeFitter and
 * CanvasGroup on the root and fills the card from a model. While ContentFitPending is set it keeps
 * the fitter on and the card invisible, so the card can be measured without an unsized version
 * being seen.
 */
using UnityEngine;
using UnityEngine.UI;

using frame8.Logic.Misc.Visual.UI.MyScrollView;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

public class NewsScrollItemViewHolder : BaseItemViewsHolder
{
    public NewsPreviewScript            script;
    public ContentSizeFitter            contentSizeFitter;
    public CanvasGroup                  canvasGroup;
    private bool                        _IsContentFitPending;

    public override void CollectViews()
    {
        base.CollectViews();
        contentSizeFitter = root.GetComponent<ContentSizeFitter>();
        // The fitter stays off except while a measurement is pending.
        contentSizeFitter.enabled = false;
        canvasGroup = root.GetComponent<CanvasGroup>();
        script      = root.GetComponent<NewsPreviewScript>();
    }

    public bool IsRecyclable()
    {
        // Returns false for every holder, so the adapter's IsRecyclable refuses each view.
        return false;
    }

    public void UpdateViews(NewsScrollItemModel model)
    {
        script.InitItems(model.newsItemPreview);
    }

    public bool ContentFitPending
    {
        set
        {
            _IsContentFitPending    = value;
            contentSizeFitter.enabled = _IsContentFitPending;
            // The CanvasGroup is optional; without one the card stays visible during measurement.
            if (canvasGroup)
            {
                canvasGroup.alpha = _IsContentFitPending ? 0f : 1f;
            }
        }
        get
        {
            return _IsContentFitPending;
        }
    }

}
