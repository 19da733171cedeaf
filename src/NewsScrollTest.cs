using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using frame8.ScrollRectItemsAdapter.Util;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Hosts the news list adapter. Items added before the adapter is initialised are held back and
/// applied once initDone is set.
/// </summary>
public class NewsScrollTest : MonoBehaviour
{
	// Helper class that encapsulates both the adapter params and the news data list
	[Serializable]
	public class MyParams : BaseParams
	{
        public RectTransform newsItemPrefab;
        /// <summary>
        /// Not serialized, so the list is filled only at runtime through AddNews. The adapter reads
        /// item heights from it by index.
        /// </summary>
        [NonSerialized]
	    public List <NewsScrollItemModel> data = new List<NewsScrollItemModel>();
	}

	public MyParams adapterParams;


	NewsScrollRectAdapter adapter;
	bool initDone;

	void Start()
	{
		adapter = new NewsScrollRectAdapter();
		initDone = false;


        StartCoroutine(DelayedInit());
	}

    void OnDestroy()
    {
		// The adapter is created in Start, so it is null if the object is destroyed before Start
		// has run.
		if (adapter != null) adapter.Dispose();
    }

    IEnumerator DelayedInit()
	{
		// Init runs only after three frames. AddNewsCoroutine waits on initDone, so news added
		// earlier waits instead of being lost.
		yield return null;
		yield return null;
		yield return null;
		adapter.Init(adapterParams);
		initDone = true;
	}

    public void AddNews(List <NewsScrollItemModel> newModels)
	{
		StartCoroutine(AddNewsCoroutine(newModels));
	}

	public void AddNews(List <NewsItemPreview> newModelsPreview)
	{
        List<NewsScrollItemModel> changedNewModelPreview = new List<NewsScrollItemModel>(newModelsPreview.Count);
        foreach (var newsItemPreview in newModelsPreview)
        {
            NewsScrollItemModel newModel = new NewsScrollItemModel(newsItemPreview);
            changedNewModelPreview.Add(newModel);
        }
		StartCoroutine(AddNewsCoroutine(changedNewModelPreview));
	}

	public IEnumerator AddNewsCoroutine(List <NewsScrollItemModel> newModels)
	{
		// An empty list leaves the current items untouched rather than clearing the view.
		if(newModels.Count > 0)
		{
			while(!initDone)
				yield return null;

			for (int i = 0; i < newModels.Count; ++i)
			{
                var model = newModels[i];

                Rect prefabRect = adapterParams.newsItemPrefab.rect;
                if (model.estimatedSize == -1f) model.estimatedSize = prefabRect.height;
			}

			// The data list is replaced, not appended to, so afterwards the view holds exactly
			// newModels. Data must be filled before ChangeItemCountTo, because GetItemHeight
			// indexes into it.
			adapterParams.data.Clear();
			adapterParams.data.AddRange(newModels);
			
			adapter.ChangeItemCountTo(newModels.Count);
			Debug.LogWarning("new items " +  newModels.Count);
		}

		yield return null;
	}

	// We need an extra class as ScrollRectItemsAdapter8 takes in 2 type parameters:
	// 1) the params that manages our little swarm
	// 2) the views holder that is used to cache the views and set the appropriate data on them
	//
	// This way, we can use a list of the model class, that will be passed to our ViewsHolder subclass

	public class NewsScrollRectAdapter : ScrollRectItemsAdapter8<MyParams, NewsScrollItemViewHolder>, ExpandCollapseOnClick.ISizeChangesHandler
	{
		/// <summary>
		/// estimatedSize is used until the item's real height is measured. HandleSizeChangeRequest
		/// writes accepted sizes back into it.
		/// </summary>
		protected override float GetItemHeight(int index)
		{
			return _Params.data[index].estimatedSize;
		}

		protected override float GetItemWidth(int index)
		{
			return -1f;
		}

		protected override NewsScrollItemViewHolder CreateViewsHolder(int itemIndex)
		{
			NewsScrollItemViewHolder vh = new NewsScrollItemViewHolder();
              vh.Init(_Params.newsItemPrefab, itemIndex, true, true);
            Debug.LogWarning("create views holder");
            // Return our created instance
            return vh;
		}

        /// <summary>
        /// Waits three frames so the bound content can lay out, then enables the ContentSizeFitter
        /// if it is off. It waits three more frames so the fitter can resize the root, then passes
        /// the measured height to the adapter and turns the fitter off.
        /// </summary>
        IEnumerator UpdateHeight(RectTransform rt)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            ContentSizeFitter fitter = rt.GetComponent<ContentSizeFitter>();


            if (fitter != null && !fitter.IsActive())
            {
                Debug.LogWarning("enable fitter ");
                fitter.enabled = true;
            }

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Looked up after the wait: an item scrolled out of view meanwhile is measured when it
            // is shown again.
            var vh = GetItemViewsHolderIfVisible(rt);
            if (vh != null)
            {
                Debug.LogWarning("rt.rect.height " + rt.rect.height);
                float newHeight = RequestChangeItemSizeAndUpdateLayout(vh, rt.rect.height, false);
                // The height is measured, so the adapter controls it again.
                vh.ContentFitPending = false;
 
                Debug.LogWarning("newHeight " + newHeight +" " + rt.rect.height);
            }
        }

		// This is called anytime a previously invisible item become visible, or after it's created, or when anything that requires a refresh happens
		// Here you bind the data from the model to the item's views
		// *For the method's full description check the base implementation
		protected override void UpdateViewsHolder(NewsScrollItemViewHolder newOrRecycled)
		{
            // In this case it's simple: just grab the model by index...
            NewsScrollItemModel model = _Params.data[newOrRecycled.itemIndex];
            //... Update the views...
            newOrRecycled.UpdateViews(model);
            Debug.LogWarning("UpdateViewsHolder ");
            // Every bind, including a recycled holder, schedules a fresh height measurement for
            // that item.
            QueueCoroutineManager.Instance.RunNow(UpdateHeight(newOrRecycled.root));
        }

		// This method is called by the adapter before calling UpdateViewsHolder().
		// It passes you the potentially recyclable views holder (the views are already created, but they may be currently
		// bound to another item), with its currently bound item index and height, along with the item index and NEW, UPDATED height of the
		// item that WILL BECOME VISIBLE after the method returns.
		// Here the views holder itself decides whether it can be recycled.
		protected override bool IsRecyclable(NewsScrollItemViewHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
		{
            // The views holder decides on its own; the incoming index and height are not
            // consulted.
            return potentiallyRecyclable.IsRecyclable();
        }

        bool ExpandCollapseOnClick.ISizeChangesHandler.HandleSizeChangeRequest(RectTransform rt, float newSize)
		{
			NewsScrollItemViewHolder vh = GetItemViewsHolderIfVisible(rt);
			if (vh != null)
			{
				// If the views holder corresponding to the expanding/collapsing item is visible,
				// then simply request a changement of its size and an update on the layout.
				// If that succeeds, return true to indicate to the client that it should keep the new generated size
				// and remember it (put it in the data model so that it's not from zero if the item scrolls off of the viewport and then comes back again)
				float resolvedSize = RequestChangeItemSizeAndUpdateLayout(vh, newSize, false);
				// -1 is taken as the adapter refusing the change. Only an accepted size is stored,
				// so the item keeps it after scrolling out and back in.
				if (resolvedSize != -1f)
				{
					_Params.data[vh.itemIndex].estimatedSize = newSize;
					return true;
				}
			}
			// The item is not visible, so the caller must not keep the new size.
			return false;
		}

        public void OnExpandedStateChanged(RectTransform rt, bool expanded)
        {
        }
    }
}
