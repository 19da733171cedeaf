/*
 * Popup that lists news in a NewsScroll and supports pull-to-refresh. Incoming items become
 * NewsScrollItemModel entries, which go both to the scroll and to newsById. Later Messenger events
 * for comments, interviews and size changes use newsById to find their model. Update watches how
 * far the content is pulled down. A pull starts a request and shows the krytilko overlay, and
 * DelayedNewsUpdate adds the reply and hides the overlay again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PopupNewsScript : Popup<NewsResponse>
{


    public float newsUpdateDelay = 2;
    /// <summary>
    /// Shortest time in seconds the krytilko overlay stays visible after a refresh starts, counted
    /// from lastNewsUpdate.
    /// </summary>
    private float krytilkoMinDuration = 0.7f;

    [SerializeField]
    private GameObject parentGO;
    [SerializeField]
    private Button parentBtn;
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private Transform content;
    [SerializeField]
    private GameObject newsPrefab;

    [SerializeField]
    private NewsScroll newsScroll;

    /// <summary>
    /// Holds one model per news id so events can find the right model. AddNewsToDict replaces older
    /// entries, so the latest model for an id wins.
    /// </summary>
    private Dictionary<int, NewsScrollItemModel> newsById;

    private float lastNewsUpdate;
    
    private Color krytilkoOnStartColor = new Color(0.14901961f, 0.24313726f, 0.3137255f, 1);
    private Color krytilkoOnUpdateColor = new Color(0.14901961f, 0.24313726f, 0.3137255f, 0.39215687f);

    private void Awake()
    {

        // Starting the clock here means the first pull-to-refresh can only fire newsUpdateDelay
        // seconds after the popup opens.
        lastNewsUpdate = Time.realtimeSinceStartup; 
        InitButtons();

        // Контейнер обновляемых и классом поддерживаемых новостей
        newsById = new Dictionary<int, NewsScrollItemModel>();

        Messenger<NewsCommentsItemResponse>.AddListener(SUPPORT_COMMAND.GET_COMMENTS, RefreshNewsComments, gameObject);
        Messenger<NewsInterviewResponse>.AddListener(SUPPORT_COMMAND.INTERVIEW_UPDATE, RefreshInterview, gameObject);
        Messenger<NewsResponse>.AddListener(SUPPORT_COMMAND.UPDATE_NEWS, UpdateNews, gameObject);
        Messenger<int>.AddListener(NEWS_EVENT.NEWS_SIZE_UPDATE, NewsSizeUpdate, gameObject);
    }

    private void OnDestroy()
    {
        SupportBuffer.CloseNews();
    }

    void Update()
    {
        CheckForNewsUpdate();
    }

    private void CheckForNewsUpdate()
    {
        float now = Time.realtimeSinceStartup;
        // Fires when the content is pulled below -275 and more than newsUpdateDelay seconds have
        // passed since the last request. It shows a dimmed overlay, locks vertical scrolling,
        // scrolls back to the first item and restarts the timer.
        if (content.transform.localPosition.y < -275 && now - lastNewsUpdate > newsUpdateDelay)
        {
            newsScroll.adapterParams.krytilkoGO.GetComponent<Image>().color = krytilkoOnUpdateColor;
            newsScroll.adapterParams.krytilkoGO.SetActive(true);
            newsScroll.adapterParams.scrollRect.vertical = false;
            newsScroll.adapter.SmoothScrollTo(0, 0.25f);
            lastNewsUpdate = now;
            // Asks for news newer than the first item, passing the current item count. The reply
            // comes back through UPDATE_NEWS into UpdateNews.
            SupportBuffer.CheckForNewNews(newsScroll.adapterParams.data[0].newsId, newsScroll.adapterParams.data.Count);
        }
    }
    private void InitButtons()
    {
        parentBtn.onClick.AddListener(() => {ClosePopup();});
        closeBtn.onClick.AddListener(() => {ClosePopup();});
    }

    public void ReadyToShow(Action readyToShow = null)
    {
        if (readyToShow != null)
            readyToShow();
    }

    protected override void InitItems(NewsResponse response)
    {
        Debug.Log("OLOLO NEWS");

        // When the popup is active the news is added through a coroutine one frame later.
        // Otherwise it is added straight away.
        if (gameObject.activeInHierarchy)
            QueueCoroutineManager.Instance.RunNow(SetNewsCoroutine(response));

        else
            SetNewsVoid(response);
    }

    private void AddNewsToScrollRect(List<NewsItemPreview> newsPreviewList)
    {
        List<NewsScrollItemModel> changedItems = new List<NewsScrollItemModel>(newsPreviewList.Count);
        foreach (var newsItemPreview in newsPreviewList)
        {
            NewsScrollItemModel newModel = new NewsScrollItemModel(newsItemPreview);
            AddNewsToDict(newModel);
            changedItems.Add(newModel);
        }
        newsScroll.SetNews(changedItems);
    }

    public void SetNewsVoid(NewsResponse response)
    {
        AddNewsToScrollRect(response.items);
    }

    private IEnumerator SetNewsCoroutine(NewsResponse response)
    {
        yield return new WaitForEndOfFrame();
        AddNewsToScrollRect(response.items);
    }

    private GameObject InstantiateSingleItem()
    {
        var newsItem = Instantiate(newsPrefab);

        Transform newsItemTransform = newsItem.transform;
        newsItemTransform.SetParent(content);
        newsItemTransform.localScale = Vector2.one;
        newsItemTransform.localPosition = Vector2.zero;
        return newsItem;
    }

    private void AddNewsToDict(NewsScrollItemModel newsModel)
    {
        if (newsById.ContainsKey(newsModel.newsId))
            newsById.Remove(newsModel.newsId);

        newsById.Add(newsModel.newsId, newsModel);
    }

    private void RefreshNewsComments(NewsCommentsItemResponse response)
    {
        if (newsById.ContainsKey(response.newsId))
        {
            var newsModel = newsById[response.newsId];
            newsScroll.RefreshComments(newsModel, response);
        }
    }

    private void NewsSizeUpdate(int newsId)
    {
        if (newsById.ContainsKey(newsId))
        {
            var newsModel = newsById[newsId];
            newsScroll.RefreshNewsSize(newsModel);
        }
    }

    private void RefreshInterview(NewsInterviewResponse response)
    {
        if (newsById.ContainsKey(response.newsId))
        {
            var newsModel = newsById[response.newsId];
            newsScroll.RefreshInterview(newsModel, response);
        }
    }

    /// <summary>
    /// Clears the lookup along with the children. The child count is read first, and the deferred
    /// Destroy keeps the indices valid during the loop.
    /// </summary>
    private void ClearContainer()
    {
        newsById.Clear();
        for ( int i = content.childCount, j = 0; j < i ; j++)
        {
            Destroy(content.GetChild(j).gameObject);
        }
    }

    private void UpdateNews(NewsResponse response)
    {
        StartCoroutine(DelayedNewsUpdate(response));
    }

    private void KrytilkoDisable()
    {
        newsScroll.adapterParams.krytilkoGO.SetActive(false);
        newsScroll.adapterParams.krytilkoGO.GetComponent<Image>().color = krytilkoOnStartColor;
    }

    private IEnumerator DelayedNewsUpdate(NewsResponse response)
    {
        // Keeps the overlay up for at least krytilkoMinDuration. For example, a reply 0.3 s after
        // the request waits about 0.4 s more before it is applied.
        while (Time.realtimeSinceStartup - lastNewsUpdate < krytilkoMinDuration)
        {
            yield return new WaitForEndOfFrame();
        }
        
        if (response.items.Count > 0)
        {
            List<NewsScrollItemModel> changedItems = new List<NewsScrollItemModel>(response.items.Count);
            foreach (var newsItemPreview in response.items)
            {
                NewsScrollItemModel newModel = new NewsScrollItemModel(newsItemPreview);
                AddNewsToDict(newModel);
                changedItems.Add(newModel);
            }
            newsScroll.AddNewNews(changedItems);
        }
        // The overlay is hidden one frame after the items are added, and its opaque start color is
        // restored for the next use. This also happens when the reply is empty.
        yield return new WaitForEndOfFrame();
        KrytilkoDisable();
    }

    /// <summary>
    /// Message key used with Messenger, so another sender can ask for a news item's size to be
    /// refreshed by id.
    /// </summary>
    public enum NEWS_EVENT
    {
        NEWS_SIZE_UPDATE
    }
}
