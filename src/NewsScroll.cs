/*
 * Hosts a list of news cards on top of the frame8 ScrollRectItemsAdapter8. NewsScroll owns the
 * data in adapterParams.data. The nested adapter creates a NewsScrollItemViewHolder for an index
 * and fills it from that index's model. Heights are not known in advance: each model caches
 * estimatedSize and lastSize, with -1 meaning unknown, and a view of unknown size is laid out with
 * its ContentSizeFitter on and kept invisible until it has been measured and the size stored.
 * Updates to comments, polls or size go to the view when it is visible and still shows the same
 * news id; otherwise they go into the model, which marks its size as unknown so the card is
 * measured when it is next shown.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;
using System.Collections;
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.MyScrollView;
using System;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

public class NewsScroll : MonoBehaviour, IEndDragHandler
{
    [Serializable]
    public class MyParams : ScrollRectItemsAdapter.BaseParams
    {
        /// <summary>
        /// Set active until the adapter's first pass, then hidden three frames after it by
        /// DisableKrytilko.
        /// </summary>
        [SerializeField]
        public GameObject krytilkoGO;
        public RectTransform prefab;
        /// <summary>
        /// Fallback height for an item that has never been measured.
        /// </summary>
        public float         prefabInitialHeight = 200f;
        public List<NewsScrollItemModel> data    = new List<NewsScrollItemModel>();
    }

    public MyParams         adapterParams;
    // scroll rect adapter
    public NewsScrollRectAdapter   adapter;
    
    /// <summary>
    /// Set by DelayedInit once adapter.Init has run; InitItems waits on it.
    /// </summary>
    bool initDone;

    void Start() 
    {
        adapter = new NewsScroll.NewsScrollRectAdapter();
        initDone = false;
        StartCoroutine(DelayedInit());
    }

    void OnDestroy()
    {
        if(adapter != null)
        {
            adapter.Dispose();
        }
    }

    /// <summary>
    /// Turns vertical scrolling back on at the end of any drag on this object if something had
    /// turned it off.
    /// </summary>
    public void OnEndDrag(PointerEventData data)
    {
        if (!adapterParams.scrollRect.vertical)
        {
            adapterParams.scrollRect.vertical = true;
        }
    }

    /// <summary>
    /// adapter.Init runs three frames after Start; SetNews calls that arrive earlier wait on
    /// initDone.
    /// </summary>
    IEnumerator DelayedInit()
    {
        yield return null;
        yield return null;
        yield return null;
        adapter.Init(adapterParams);
        initDone = true;
    }

    /// <summary>
    /// Inserts the new items at the front. Unlike SetNews it does not wait for initDone, so the
    /// adapter must already be initialized.
    /// </summary>
    public void AddNewNews(List<NewsScrollItemModel> newModels)
    {
        adapterParams.data.InsertRange(0, newModels);
        adapter.ChangeItemCountTo(adapterParams.data.Count);
    }

    public void SetNews(List<NewsScrollItemModel> newModels)
    {
        QueueCoroutineManager.Instance.RunNow(InitItems(newModels));
    }

    /// <summary>
    /// An empty list only logs an error and keeps the current data.
    /// </summary>
    private IEnumerator InitItems(List<NewsScrollItemModel> newModels)
    {
        if (newModels.Count > 0)
        {
            while (!initDone)
            {
                yield return null;
            }
            adapterParams.data.Clear();
            adapterParams.data.AddRange(newModels);
            adapter.ChangeItemCountTo(newModels.Count);
        }
        else
        {
            Debug.LogError("Empty news!");
        }
    }

    /// <summary>
    /// IndexOf compares NewsScrollItemModel by reference, because that class does not override
    /// Equals.
    /// </summary>
    public void RefreshNewsSize(NewsScrollItemModel itemModel)
    {
        adapter.RefreshNewsSize(itemModel, adapterParams.data.IndexOf(itemModel));
    }

    public void RefreshComments(NewsScrollItemModel itemModel, NewsCommentsItemResponse response)
    {
        adapter.RefreshComments(itemModel, adapterParams.data.IndexOf(itemModel), response);
    }

    public void RefreshInterview(NewsScrollItemModel itemModel, NewsInterviewResponse response)
    {
        adapter.RefreshInterview(itemModel, adapterParams.data.IndexOf(itemModel), response);
    }

    public class NewsScrollRectAdapter : ScrollRectItemsAdapter8<MyParams, NewsScrollItemViewHolder>
    {
        private GameObject       krytilkoGO;

        public NewsScrollRectAdapter(){}

        /// <summary>
        /// If the view at that index is visible and shows the same news, its height is measured
        /// again now. Otherwise estimatedSize is reset, so GetItemHeight falls back to lastSize
        /// until the next UpdateViewsHolder schedules a new measurement.
        /// </summary>
        public void RefreshNewsSize(NewsScrollItemModel itemModel, int index)
        {
            NewsScrollItemViewHolder viewHolder = GetItemViewsHolderIfVisible(index);
            if(viewHolder != null && viewHolder.script.newsId == itemModel.newsId)
            {
                QueueCoroutineManager.Instance.RunNow(UpdateHeight(viewHolder));
            }
            else
            {
                itemModel.estimatedSize = -1f;
            }
        }

        public void RefreshComments(NewsScrollItemModel itemModel, int index, NewsCommentsItemResponse response)
        {
            NewsScrollItemViewHolder viewHolder = GetItemViewsHolderIfVisible(index);
            if (viewHolder != null && viewHolder.script.newsId == itemModel.newsId)
            {
                // The view is measured again only when the comments script reports a layout
                // change; when the card is not shown, the model applies the update and resets its
                // size on its own.
                if (viewHolder.script.RefreshComments(response))
                {
                    QueueCoroutineManager.Instance.RunNow(UpdateHeight(viewHolder));
                }
            }
            else
            {
                itemModel.RefreshComments(response);
            }

        }

        public void RefreshInterview(NewsScrollItemModel itemModel, int index, NewsInterviewResponse response)
        {
            NewsScrollItemViewHolder viewHolder = GetItemViewsHolderIfVisible(index);
            if (viewHolder != null && viewHolder.script.newsId == itemModel.newsId)
            {
                // A poll update on a shown card always triggers a new measurement.
                viewHolder.script.RefreshInterview(response);
                QueueCoroutineManager.Instance.RunNow(UpdateHeight(viewHolder));
            }
            else
            {
                itemModel.RefreshInterview(response);
            }
        }

        #region ItemSize methods

        /// <summary>
        /// Prefers estimatedSize, then lastSize, then prefabInitialHeight. With estimatedSize -1
        /// and lastSize 340 the result is 340; with both at -1 it is the 200 default.
        /// </summary>
        protected override float GetItemHeight(int index)
        {
            if(this._Params.data[index].estimatedSize == -1f)
            {
                if(this._Params.data[index].lastSize == -1f)
                {
                    return this._Params.prefabInitialHeight;
                }
                else
                {
                    return this._Params.data[index].lastSize;
                }
            }
            else
            {
                return this._Params.data[index].estimatedSize;
            }
        }

        protected override float GetItemWidth(int index)
        {
            return -1f;
        }

        #endregion ItemSize methods


        #region ViewsHolder creation and update

        protected override NewsScrollItemViewHolder CreateViewsHolder(int itemIndex)
        {
            NewsScrollItemViewHolder viewHolder = new NewsScrollItemViewHolder();
            viewHolder.Init(_Params.prefab, itemIndex, setPivotTopLeft: true, forceRebuildNowSoThatRootSizeIsValidAfterwards: true);
            return viewHolder;
        }

        /// <summary>
        /// After the base class handles the change, the measured root height is stored as both
        /// estimatedSize and lastSize, and the content fit ends, which turns the fitter off and
        /// makes the card visible.
        /// </summary>
        protected override void OnItemHeightChangedPreTwinPass(NewsScrollItemViewHolder viewHolder)
        {
            base.OnItemHeightChangedPreTwinPass(viewHolder);
            this._Params.data[viewHolder.itemIndex].estimatedSize   = viewHolder.root.rect.height;
            this._Params.data[viewHolder.itemIndex].lastSize        = this._Params.data[viewHolder.itemIndex].estimatedSize;
            viewHolder.ContentFitPending                            = false;
        }

        /// <summary>
        /// Fills the card first so the size check works on its new content.
        /// </summary>
        protected override void UpdateViewsHolder(NewsScrollItemViewHolder newOrRecycled)
        {
            NewsScrollItemModel newsModel = _Params.data[newOrRecycled.itemIndex];
            newOrRecycled.UpdateViews(newsModel);
            RecountSize(newOrRecycled, newsModel);
        }

        /// <summary>
        /// An unknown size turns on the fitter, hides the card and schedules the adapter's twin
        /// pass, whose result OnItemHeightChangedPreTwinPass stores. A known size shows the card as
        /// it is.
        /// </summary>
        private void RecountSize(NewsScrollItemViewHolder vh, NewsScrollItemModel model)
        {
            if(model.estimatedSize == -1f)
            {
                vh.ContentFitPending = true;
                ScheduleComputeVisibilityTwinPass();
            }
            else
            {
                vh.ContentFitPending = false;
            }
        }

        /// <summary>
        /// Hides the card with its fitter on, then waits for the end of the frame so the layout has
        /// been rebuilt. It then passes the measured height to the adapter and caches it in the
        /// model.
        /// </summary>
        private IEnumerator UpdateHeight(NewsScrollItemViewHolder vh)
        {
            vh.ContentFitPending = true;
            yield return new WaitForEndOfFrame();
            RequestChangeItemSizeAndUpdateLayout(vh, vh.root.rect.height, contentPanelEndEdgeStationary: false);
            this._Params.data[vh.itemIndex].estimatedSize = vh.root.rect.height;
            this._Params.data[vh.itemIndex].lastSize      = this._Params.data[vh.itemIndex].estimatedSize;
            vh.ContentFitPending = false;
        }

        /// <summary>
        /// A change in the scroll view's size invalidates every estimate; lastSize is kept as
        /// GetItemHeight's fallback.
        /// </summary>
        protected override void RebuildLayoutDueToScrollViewSizeChange()
        {
            foreach(var nm in _Params.data)
            {
                nm.estimatedSize = -1f;
            }
            base.RebuildLayoutDueToScrollViewSizeChange();
        }

        /// <summary>
        /// The holder's IsRecyclable returns false, so every candidate is refused.
        /// </summary>
        protected override bool IsRecyclable(NewsScrollItemViewHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
        {
            return potentiallyRecyclable.IsRecyclable();
        }
        #endregion ViewsHolder creation and update

        /// <summary>
        /// Starts DisableKrytilko; it needs Init to have stored krytilkoGO first.
        /// </summary>
        public override void OnFirstPassFinished()
        {
            QueueCoroutineManager.Instance.RunNow(DisableKrytilko());
        }
        
        public override void Init(MyParams parms)
        {
            base.Init(parms);
            this.krytilkoGO     = parms.krytilkoGO;
        }

        private IEnumerator DisableKrytilko()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            this.krytilkoGO.SetActive(false);
        }
    }
}
