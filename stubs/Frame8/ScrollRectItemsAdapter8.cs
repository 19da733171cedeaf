// Stand-in for the frame8 scroll adapter package (ScrollRectItemsAdapter8 and its helpers): a small
// working replacement with the members the news list calls. It keeps the item count and their
// heights (from GetItemHeight), makes views holders from the prefab for the items in the viewport,
// binds them, lays them out down the content, resizes on request, scrolls (the ScrollRect's
// normalized position, smooth scrolls) and runs the twin pass that reads a fitted height.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.Logic.Misc.Other.Extensions
{
    internal static class Marker { }
}

namespace frame8.Logic.Misc.Visual.UI.MyScrollView
{
    internal static class Marker { }
}

namespace frame8.ScrollRectItemsAdapter.Util
{
    public class ExpandCollapseOnClick : MonoBehaviour
    {
        public interface ISizeChangesHandler
        {
            bool HandleSizeChangeRequest(RectTransform rt, float newSize);
            void OnExpandedStateChanged(RectTransform rt, bool expanded);
        }
    }
}

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
    [Serializable]
    public class BaseParams
    {
        public ScrollRect scrollRect;
    }

    /// <summary>
    /// Lets the params be named ScrollRectItemsAdapter.BaseParams, as NewsScroll does.
    /// </summary>
    public static class ScrollRectItemsAdapter
    {
        [Serializable]
        public class BaseParams : global::frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.BaseParams { }
    }

    /// <summary>
    /// The views of one item: a clone of the prefab (root) and the index of the item it shows.
    /// </summary>
    public abstract class BaseItemViewsHolder
    {
        public RectTransform root;
        public int itemIndex;

        public void Init(RectTransform rootPrefab, int itemIndex, bool setPivotTopLeft, bool forceRebuildNowSoThatRootSizeIsValidAfterwards)
        {
            root = (RectTransform)UnityEngine.Object.Instantiate(rootPrefab.gameObject).transform;
            if (setPivotTopLeft)
            {
                root.pivot = new Vector2(0, 1);
            }
            this.itemIndex = itemIndex;
            if (forceRebuildNowSoThatRootSizeIsValidAfterwards)
            {
                RebuildLayout();
            }
            CollectViews();
        }

        public virtual void CollectViews() { }

        /// <summary>Lays out the root now: an enabled ContentSizeFitter on it sets its height.</summary>
        internal void RebuildLayout()
        {
            ContentSizeFitter fitter = root.GetComponent<ContentSizeFitter>();
            if (fitter != null && fitter.enabled)
            {
                fitter.SetLayoutVertical();
            }
        }
    }

    /// <summary>
    /// A vertical list over a ScrollRect: the items are laid out down its content from the top, one
    /// after another; the content's local y is how far the list is scrolled (below 0: pulled down).
    /// </summary>
    public abstract class ScrollRectItemsAdapter8<TParams, TItemViewsHolder> : IDisposable
        where TParams : BaseParams
        where TItemViewsHolder : BaseItemViewsHolder
    {
        protected TParams _Params;
        private readonly List<float> sizes = new List<float>();
        private readonly List<TItemViewsHolder> visible = new List<TItemViewsHolder>();
        private bool twinPassScheduled;
        private bool firstPassDone;
        private float viewportWidth;
        private Runner runner;

        private RectTransform Content { get { return _Params.scrollRect.content; } }
        private RectTransform Viewport
        {
            get { return _Params.scrollRect.viewport != null ? _Params.scrollRect.viewport : (RectTransform)_Params.scrollRect.transform; }
        }

        protected abstract float GetItemHeight(int index);
        protected abstract float GetItemWidth(int index);
        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);
        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        /// <summary>A holder out of view may show another item only if this says so.</summary>
        protected virtual bool IsRecyclable(TItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
        {
            return true;
        }

        /// <summary>Called for each visible holder once the twin pass has read its fitted height.</summary>
        protected virtual void OnItemHeightChangedPreTwinPass(TItemViewsHolder viewHolder) { }

        public virtual void OnFirstPassFinished() { }

        public virtual void Init(TParams parms)
        {
            _Params = parms;
            viewportWidth = Viewport.rect.width;
            runner = parms.scrollRect.gameObject.AddComponent<Runner>();
            runner.update = CheckViewportSize;
            parms.scrollRect.onValueChanged.AddListener(OnScroll);
            ComputeVisibility(null);
        }

        public void Dispose()
        {
            if (_Params != null)
            {
                _Params.scrollRect.onValueChanged.RemoveListener(OnScroll);
                UnityEngine.Object.Destroy(runner);
            }
        }

        /// <summary>Reads every item's height again and binds the visible items anew.</summary>
        public void ChangeItemCountTo(int count)
        {
            sizes.Clear();
            for (int i = 0; i < count; i++)
            {
                sizes.Add(GetItemHeight(i));
            }
            List<TItemViewsHolder> old = new List<TItemViewsHolder>(visible);
            visible.Clear();
            ComputeVisibility(old);
        }

        public TItemViewsHolder GetItemViewsHolderIfVisible(int index)
        {
            return visible.Find(v => v.itemIndex == index);
        }

        public TItemViewsHolder GetItemViewsHolderIfVisible(RectTransform root)
        {
            return visible.Find(v => v.root == root);
        }

        /// <summary>Sets the item's height, lays the list out again and returns the height.</summary>
        protected float RequestChangeItemSizeAndUpdateLayout(TItemViewsHolder viewHolder, float requestedSize, bool contentPanelEndEdgeStationary)
        {
            sizes[viewHolder.itemIndex] = requestedSize;
            ComputeVisibility(null);
            return requestedSize;
        }

        /// <summary>After the current pass, the visible items' heights are read from their layout.</summary>
        protected void ScheduleComputeVisibilityTwinPass()
        {
            twinPassScheduled = true;
        }

        protected virtual void RebuildLayoutDueToScrollViewSizeChange()
        {
            ChangeItemCountTo(sizes.Count);
        }

        /// <summary>Scrolls so that the item starts at the viewport's top (as far as the list goes).</summary>
        public void SmoothScrollTo(int itemIndex, float duration)
        {
            float target = Mathf.Clamp(Offset(itemIndex), 0, Range());
            runner.StopAllCoroutines();
            runner.StartCoroutine(Scroll(Content.localPosition.y, target, duration));
        }

        private IEnumerator Scroll(float from, float to, float duration)
        {
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                SetContentY(Mathf.Lerp(from, to, t / duration));
                yield return null;
            }
            SetContentY(to);
        }

        private void OnScroll(Vector2 normalizedPosition)
        {
            SetContentY((1 - normalizedPosition.y) * Range());
        }

        private void SetContentY(float y)
        {
            Content.localPosition = new Vector3(Content.localPosition.x, y, Content.localPosition.z);
            ComputeVisibility(null);
        }

        private void CheckViewportSize()
        {
            if (Viewport.rect.width != viewportWidth)
            {
                viewportWidth = Viewport.rect.width;
                RebuildLayoutDueToScrollViewSizeChange();
            }
        }

        private float Offset(int index)
        {
            float offset = 0;
            for (int i = 0; i < index && i < sizes.Count; i++)
            {
                offset += sizes[i];
            }
            return offset;
        }

        private float Range()
        {
            return Mathf.Max(0, Offset(sizes.Count) - Viewport.rect.height);
        }

        /// <summary>
        /// Holders of items that left the viewport go to the bin; items that came into it take a
        /// recyclable holder from the bin or a new one, and are bound. What stays in the bin is
        /// destroyed. Then the scheduled twin pass, if any.
        /// </summary>
        private void ComputeVisibility(List<TItemViewsHolder> bin)
        {
            bin = bin ?? new List<TItemViewsHolder>();
            Content.sizeDelta = new Vector2(Content.sizeDelta.x, Offset(sizes.Count));
            float top = Mathf.Max(0, Content.localPosition.y);
            float bottom = top + Viewport.rect.height;
            float start = 0;
            for (int i = 0; i < sizes.Count; start += sizes[i], i++)
            {
                TItemViewsHolder vh = GetItemViewsHolderIfVisible(i);
                bool inView = start < bottom && start + sizes[i] > top;
                if (vh != null && !inView)
                {
                    visible.Remove(vh);
                    bin.Add(vh);
                }
                else if (vh == null && inView)
                {
                    vh = bin.Find(b => IsRecyclable(b, i, sizes[i]));
                    if (vh != null)
                    {
                        bin.Remove(vh);
                    }
                    else
                    {
                        vh = CreateViewsHolder(i);
                        vh.root.SetParent(Content, false);
                    }
                    vh.itemIndex = i;
                    visible.Add(vh);
                    UpdateViewsHolder(vh);
                }
                if (inView)
                {
                    Place(vh, start);
                }
            }
            foreach (TItemViewsHolder vh in bin)
            {
                UnityEngine.Object.Destroy(vh.root.gameObject);
            }
            if (!firstPassDone)
            {
                firstPassDone = true;
                OnFirstPassFinished();
            }
            if (twinPassScheduled)
            {
                twinPassScheduled = false;
                foreach (TItemViewsHolder vh in visible.ToArray())
                {
                    vh.RebuildLayout();
                    sizes[vh.itemIndex] = vh.root.rect.height;
                    OnItemHeightChangedPreTwinPass(vh);
                }
                ComputeVisibility(null);
            }
        }

        private void Place(TItemViewsHolder vh, float start)
        {
            vh.root.localPosition = new Vector3(0, -start, 0);
            vh.root.sizeDelta = new Vector2(vh.root.sizeDelta.x, sizes[vh.itemIndex]);
        }

        /// <summary>Runs the adapter's smooth scrolls and watches the viewport's width.</summary>
        private sealed class Runner : MonoBehaviour
        {
            internal Action update;

            private void Update()
            {
                update();
            }
        }
    }
}
