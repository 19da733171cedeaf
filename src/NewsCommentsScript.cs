using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class NewsCommentsScript : MonoBehaviour
{
    [SerializeField]
    private AvatarGroupScript       myCommentAvatar;
    [SerializeField]
    private InputField         myCommentText;
    [SerializeField]
    private GameObject              nextCommentsButtonGO;
    [SerializeField]
    private GameObject              collapseButtonGO;
    [SerializeField]
    public GameObject              newCommentsButtonGO;
    [SerializeField]
    private Transform               container;
    [SerializeField]
    private GameObject              newsCommentPrefab;
    [SerializeField]
    private Button                  sendMyCommentButton;
    [SerializeField]
    private Button                  placeholder;
    [SerializeField]
    private GameObject              countryFlagGO;

    /// <summary>
    /// Stays -1 until InitComments sets it; it is the id sent with every SupportBuffer request and
    /// every NEWS_SIZE_UPDATE broadcast.
    /// </summary>
    private int newsId = -1;
    private int totalComments;
    /// <summary>
    /// Upper bound for one earlier-comments batch; NextCommentBatchSize returns the smaller of this
    /// and oldestCommentId.
    /// </summary>
    private int commentPackSize = 10;
    private int newestCommentId;
    /// <summary>
    /// Index of the topmost shown comment, also read as the number of earlier comments left.
    /// GetNextComments asks for the range from oldestCommentId minus the batch up to
    /// oldestCommentId, and Collapse raises it by one for each view it removes.
    /// </summary>
    private int oldestCommentId;

    /// <summary>
    /// The response given to InitComments, kept and changed in place so the thread's state carries
    /// over between calls. Several methods below dereference it without a null check, so they rely
    /// on InitComments having received a non-null response.
    /// </summary>
    NewsCommentsItemResponse initialCommentResponse;

    void Awake()
    {
        // The input field stays disabled outside editing, with this placeholder button covering
        // it; a click swaps the two and gives the field focus.
        placeholder.onClick.AddListener(() =>
        {
            myCommentText.enabled = true;
            placeholder.enabled   = false;
            myCommentText.Select();
        });
        // The draft is kept in the response so InitComments restores it next time; with no
        // response (InitComments not run, or run with null) it is not kept.
        myCommentText.onEndEdit.AddListener((string a) =>
        {
            if (initialCommentResponse != null)
            {
                initialCommentResponse.myCommentText = myCommentText.text;
            }
            myCommentText.enabled                = false;
            placeholder.enabled                  = true;
        });
    }

    public void InitComments(int newsId, NewsCommentsItemResponse response)
    {
        // Stored first so the Awake listeners and every later call work on this response.
        initialCommentResponse = response;

        // Views from an earlier bind are removed first, so a re-bind starts from an empty column.
        ClearContainer();

        this.newsId = newsId;
        if (response != null && response.myCommentText != null && response.myCommentText.Length > 0)
        {
            myCommentText.text = response.myCommentText;
        }

        if (response != null)
        {
            totalComments = response.commentsCount;
            AvatarManager.Instance.GetAvatarGroup(AvatarManager.Instance.MyAvatarUrl, AvatarManager.Instance.MyFrameUrl, myCommentAvatar, addOutlineComponent: false);
            // Ids are set before the button setup because InitNextCommentsButton sizes its batch
            // from oldestCommentId. response.comments must not be null here, since InitCommentIds
            // reads its Count.
            InitCommentIds(response.comments);
            InitCommentPrefabs(response.comments, ascendingOrder: true);
            InitNextCommentsButton();
            // Each On…ClickListener method and InitSendMyCommentButton clears the old handlers
            // before adding one, so repeated InitComments calls leave a single handler per button.
            InitNextCommentsButtonOnClickListener();
            InitCollapseButtonOnClickListener();
            InitCollapseButton();
            InitNewCommentsButtonOnClickListener();
            InitNewCommentsButton();
            InitSendMyCommentButton();
        }
        else
        {
            // With no response, only the avatar and the earlier-comments button are set up, and
            // the button's label depends on whatever oldestCommentId already holds.
            totalComments = 4;
            AvatarManager.Instance.GetAvatarGroup(AvatarManager.Instance.MyAvatarUrl, AvatarManager.Instance.MyFrameUrl, myCommentAvatar, addOutlineComponent: false);
            InitNextCommentsButton();
        }
    }

    /// <summary>
    /// The smaller of the first and last index becomes oldest, so either list order works: [7,8,9]
    /// and [9,8,7] both give oldest 7 and newest 9. A single preview sets both to its index. An
    /// empty list sets both to -1, which hides the previous-comments button.
    /// </summary>
    private void InitCommentIds(List<NewsCommentsItemPreview> comments)
    {
        int previewCount = comments.Count;
        if (previewCount > 1)
        {
            int firstId = comments[0].commentIndex;
            newestCommentId = comments[comments.Count - 1].commentIndex;
            if (firstId > newestCommentId)
            {
                oldestCommentId = newestCommentId;
                newestCommentId = firstId;
            }
            else
            {
                oldestCommentId = firstId;
            }
        }
        else if (previewCount == 1)
        {
            newestCommentId = comments[0].commentIndex;
            oldestCommentId = comments[0].commentIndex;
        }
        else
        {
            newestCommentId = -1;
            oldestCommentId = -1;
        }
    }

    /// <summary>
    /// Returns whether the item's height must be measured again. A null response, or one with no
    /// comments, changes nothing and returns false. An older batch is prepended and always returns
    /// true. Otherwise only the new-comments button is updated, and the method returns true only
    /// when the pending list was empty before the call and holds items after the sorter has run.
    /// </summary>
    public bool RefreshComments(NewsCommentsItemResponse response)
    {
        bool contentFitPending = false;
        if (response != null && response.comments != null && response.comments.Count > 0)
        {
            // The pending count is read before the sorter is built, so the check further down can
            // see whether pending comments appeared during this call.
            int newCommentCount = 0;
            if(initialCommentResponse.newComments != null)
            {
                newCommentCount = initialCommentResponse.newComments.Count;
            }
            NewsCommentSorter sorter = new NewsCommentSorter(initialCommentResponse, response);
            totalComments    = sorter.totalComments;
            oldestCommentId  = sorter.oldestCommentId;
            newestCommentId  = sorter.newestCommentId;
            if (sorter.isOlderCommentBatch)
            {
                InitCommentPrefabs(sorter.olderComments, ascendingOrder: true);
                InitNextCommentsButton();
                contentFitPending = true;
            }
            else
            {
                InitNewCommentsButton();
                if(newCommentCount == 0 && initialCommentResponse.newComments != null && initialCommentResponse.newComments.Count > 0)
                {
                    contentFitPending = true;
                }
            }
        }
        return contentFitPending;
    }

    /// <summary>
    /// Moves the pending new comments into the shown list and appends their views at the bottom,
    /// since InstantiatePrefab adds each view as the last child. The pending list is replaced by an
    /// empty one, so the button count drops to zero. newestCommentId takes the last pending index,
    /// which relies on that list ending with the newest comment. The list must hold at least one
    /// item, which the caller checks.
    /// </summary>
    private void InitNewComments()
    {
        List<NewsCommentsItemPreview> previews = initialCommentResponse.newComments;
        initialCommentResponse.newComments = new List<NewsCommentsItemPreview>();
        initialCommentResponse.comments.AddRange(previews);
        newestCommentId = previews[previews.Count - 1].commentIndex;
        foreach (var preview in previews)
        {
            GameObject commentGO = InstantiatePrefab(newsCommentPrefab);
            NewsCommentItemScript item = commentGO.GetComponent<NewsCommentItemScript>();
            item.InitItem(preview);
        }
    }

    /// <summary>
    /// Prepends the given comments above the existing views. With ascendingOrder the list is walked
    /// from its end and each view is moved to the top, so [a, b, c] ends as a, b, c followed by the
    /// old views. Without it the walk goes forward, and the same list ends as c, b, a.
    /// InitCollapseButton runs even when the list is null or empty.
    /// </summary>
    private void InitCommentPrefabs(List<NewsCommentsItemPreview> comments, bool ascendingOrder = true)
    {
        if(comments != null && comments.Count > 0)
        {
            if (ascendingOrder)
            {
                for (int i = (comments.Count - 1); i >= 0; i--)
                {
                    NewsCommentsItemPreview preview = comments[i];
                    GameObject commentGO = InstantiatePrefab(newsCommentPrefab);
                    NewsCommentItemScript item = commentGO.GetComponent<NewsCommentItemScript>();
                    item.InitItem(preview);
                    commentGO.transform.SetAsFirstSibling();
                }
            }
            else
            {
                foreach (var preview in comments)
                {
                    GameObject commentGO = InstantiatePrefab(newsCommentPrefab);
                    NewsCommentItemScript item = commentGO.GetComponent<NewsCommentItemScript>();
                    item.InitItem(preview);
                    commentGO.transform.SetAsFirstSibling();
                }
            }
        } 
        InitCollapseButton();
    }

    /// <summary>
    /// Creates a view as the last child of container. Scale and local position are reset after
    /// SetParent, because SetParent keeps the world transform by default and the parent's transform
    /// would otherwise change them.
    /// </summary>
    private GameObject InstantiatePrefab(GameObject prefab)
    {
        GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(container);
        go.transform.localScale    = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>
    /// Keeps only the last three views, which are the newest because earlier batches are prepended,
    /// and moves the rest out. Their previews go into collapsedComments for GetNextComments to
    /// reuse, they leave the stored comments list, and oldestCommentId rises by one for each. With
    /// 8 views and oldestCommentId 5, five views are removed and the id becomes 10. Destroy is
    /// deferred, so GetChild(i) still finds the same views throughout the loop.
    /// </summary>
    private void Collapse()
    {
        int childCount = container.childCount;
        if (childCount > 3)
        {
            List<NewsCommentsItemPreview> collapsedPreviews = new List<NewsCommentsItemPreview>(childCount - 3);
            for (int i = 0; i < childCount - 3; i++)
            {
                GameObject commentGO = container.GetChild(i).gameObject;
                NewsCommentsItemPreview preview = commentGO.GetComponent<NewsCommentItemScript>().response;
                collapsedPreviews.Add(preview);
                RemoveCommentFromInitialList(preview);
                oldestCommentId ++;
                Destroy(commentGO);
            }
            // A second collapse appends to the list kept from the first one.
            if (initialCommentResponse.collapsedComments == null)
            {
                initialCommentResponse.collapsedComments = collapsedPreviews;
            }
            else
            {
                initialCommentResponse.collapsedComments.AddRange(collapsedPreviews);
            }
        }

        // The button is hidden whether or not anything was removed. The earlier-comments button is
        // then recomputed from the raised oldestCommentId, and the broadcast lets a listener
        // measure the item's height again.
        HideCollapseButton();
        InitNextCommentsButton();
        Messenger<int>.Broadcast(PopupNewsScript.NEWS_EVENT.NEWS_SIZE_UPDATE, newsId);
    }

    /// <summary>
    /// Removes one entry from the stored list, first by the list's own equality, otherwise by
    /// taking the first entry with the same commentIndex. The break is needed, because changing the
    /// list inside foreach would make the enumerator throw on its next step.
    /// </summary>
    private void RemoveCommentFromInitialList(NewsCommentsItemPreview comment)
    {
        if (initialCommentResponse.comments.Contains(comment))
        {
            initialCommentResponse.comments.Remove(comment);
        }
        else 
        {
            foreach (var nextPreview in initialCommentResponse.comments)
            {
                if (nextPreview.commentIndex == comment.commentIndex)
                {
                    initialCommentResponse.comments.Remove(nextPreview);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Shows the earlier-comments button with the next batch size in its label, or hides it when
    /// that size is zero or less, for example when oldestCommentId is 0 or -1. A size of one uses a
    /// fixed label; larger sizes build the phrase by passing word stems, endings and the count to
    /// NumeralEndings.
    /// </summary>
    private void InitNextCommentsButton()
    {
        int batchSize = NextCommentBatchSize();
        if (batchSize > 0)
        {
            NumeralEndings previousEndings = new NumeralEndings("ПРЕДЫДУЩИ", "Й", "Е", "Е");
            NumeralEndings commentsEndings = new NumeralEndings("КОММЕНТАРИ", "Й", "Я", "ЕВ");
            if (batchSize == 1)
            {
                nextCommentsButtonGO.GetComponentInChildren<Text>(true).text = "ПРЕДЫДУЩИЙ КОММЕНТАРИЙ";
            }
            else
            {
                nextCommentsButtonGO.GetComponentInChildren<Text>(true).text = 
                    previousEndings.PutWord(batchSize) + " " + batchSize + commentsEndings.PutSpaceAndWord(batchSize);
            }
            nextCommentsButtonGO.SetActive(true);
        }
        else
        {
            nextCommentsButtonGO.SetActive(false);
        }
    }

    /// <summary>
    /// More than three views is the same threshold Collapse trims to, so the button shows only when
    /// collapsing would remove something.
    /// </summary>
    private void InitCollapseButton()
    {
        if (container.childCount > 3)
        {
            collapseButtonGO.SetActive(true);
        }
        else
        {
            collapseButtonGO.SetActive(false);
        }
    }

    private void HideCollapseButton()
    {
        collapseButtonGO.SetActive(false);
    }

    private void InitCollapseButtonOnClickListener()
    {
        collapseButtonGO.GetComponent<Button>().onClick.RemoveAllListeners();
        collapseButtonGO.GetComponent<Button>().onClick.AddListener(() =>
        {
            Collapse();
        });
    }

    private void InitNextCommentsButtonOnClickListener()
    {
        nextCommentsButtonGO.GetComponent<Button>().onClick.RemoveAllListeners();
        nextCommentsButtonGO.GetComponent<Button>().onClick.AddListener(() =>
        {
            GetNextComments();
        });
    }

    /// <summary>
    /// Puts the count of pending new comments on the button, or hides the button when that list is
    /// null or empty.
    /// </summary>
    private void InitNewCommentsButton()
    {
        if (initialCommentResponse.newComments != null)
        {
            int newCommentsCount = initialCommentResponse.newComments.Count;
            if (newCommentsCount > 0)
            {
                newCommentsButtonGO.GetComponentInChildren<Text>(true).text = "НОВЫЕ КОММЕНТАРИИ (" + newCommentsCount + ")";
                newCommentsButtonGO.SetActive(true);
            }
            else
            {
                newCommentsButtonGO.SetActive(false);
            }
        }
        else 
        {
            newCommentsButtonGO.SetActive(false);
        }
    }

    private void InitNewCommentsButtonOnClickListener()
    {
        newCommentsButtonGO.GetComponent<Button>().onClick.RemoveAllListeners();
        newCommentsButtonGO.GetComponent<Button>().onClick.AddListener(() =>
        {
            NewCommentsButtonOnClickMethod();
        });
    }

    /// <summary>
    /// newComments must not be null, since its Count is read without a check; the button is shown
    /// only while that list has items. Afterwards the collapse button is checked again because the
    /// column may have grown past three views, and a size update is broadcast.
    /// </summary>
    public void NewCommentsButtonOnClickMethod()
    {
        if (initialCommentResponse.newComments.Count > 0)
        {
            InitNewComments();
        }
        InitCollapseButton();
        newCommentsButtonGO.SetActive(false);
        Messenger<int>.Broadcast(PopupNewsScript.NEWS_EVENT.NEWS_SIZE_UPDATE, newsId);
    }

    /// <summary>
    /// Loads the next earlier batch, using the collapsed cache when it can. With oldestCommentId 25
    /// the batch is 10 and the range is 15 to 25; with 4 the range is 0 to 4. A cache that holds
    /// more entries than the batch is dropped, and the range is requested from SupportBuffer
    /// instead.
    /// </summary>
    public void GetNextComments()
    {
        int batchSize = NextCommentBatchSize();
        int from = oldestCommentId - batchSize;
        int to = oldestCommentId;
        if (initialCommentResponse.collapsedComments != null)
        {
            if (batchSize >= initialCommentResponse.collapsedComments.Count)
            {
                FindBatchInCollapsedComments(from, to, batchSize);
            }
            else
            {
                initialCommentResponse.collapsedComments = null;
                AskForComments(from, to);
            }
        }
        else
        {
            AskForComments(from, to);
        }
    }

    /// <summary>
    /// Serves a batch from collapsedComments without a request. Entries whose index is above to are
    /// first dropped from the end of the list, because they fall inside the shown range. Together
    /// with the check in GetNextComments, the cache is used only when it then holds exactly size
    /// entries and its last index is to - 1. For example, oldestCommentId 10, size 10 and cached
    /// indices 0 to 9 yield all ten entries. In every other case the range is requested.
    /// </summary>
    private void FindBatchInCollapsedComments(int from, int to, int size)
    {
        int collapsedCount = initialCommentResponse.collapsedComments.Count;
        if (to < initialCommentResponse.collapsedComments[collapsedCount - 1].commentIndex)
        {
            for (int i = (collapsedCount - 1); i >= 0; i--)
            {
                if (to < initialCommentResponse.collapsedComments[i].commentIndex)
                {
                    initialCommentResponse.collapsedComments.RemoveAt(i);
                }
                else
                {
                    break;
                }
            }
            collapsedCount = initialCommentResponse.collapsedComments.Count;
        }
        if (collapsedCount >= size && to - 1 == initialCommentResponse.collapsedComments[collapsedCount - 1].commentIndex)
        {
            NewsCommentsItemResponse batch = new NewsCommentsItemResponse(initialCommentResponse.commentsCount, this.newsId);
            int start = collapsedCount - size;
            // RemoveAt(start) shifts the next entry into position start, so reading start each
            // time takes size entries in their cached order.
            for (int i = start; i < collapsedCount; i++)
            {
                batch.comments.Add(initialCommentResponse.collapsedComments[start]);
                initialCommentResponse.collapsedComments.RemoveAt(start);
            }

            // The cache is cleared and the batch goes through RefreshComments like a reply. Its
            // return value is not used, because the broadcast below asks for a size update in any
            // case.
            initialCommentResponse.collapsedComments = null;
            RefreshComments(batch);
            Messenger<int>.Broadcast(PopupNewsScript.NEWS_EVENT.NEWS_SIZE_UPDATE, newsId);
        }
        else
        {
            AskForComments(from, to);
        }
    }

    /// <summary>
    /// Only sends the request; nothing here waits for the reply or applies it.
    /// </summary>
    private void AskForComments(int from, int to)
    {
        SupportBuffer.GetComments(newsId, from, to);
    }

    private void InitSendMyCommentButton()
    {
        sendMyCommentButton.onClick.RemoveAllListeners();
        sendMyCommentButton.onClick.AddListener(() =>
        {
            AddMyComment();
        });
    }

    /// <summary>
    /// Sends the field's text when it contains any character other than a plain space, so '   ' is
    /// not sent while a tab or a newline counts as content. The field and the stored draft are
    /// cleared in both cases.
    /// </summary>
    public void AddMyComment()
    {
        string str = myCommentText.text;
        if (str != null && str.Replace(" ", string.Empty).Length > 0)
        {
            SupportBuffer.AddNewComment(this.newsId, str);
        }
        myCommentText.text = string.Empty;
        initialCommentResponse.myCommentText = string.Empty;
    }

    /// <summary>
    /// Returns the smaller of oldestCommentId and commentPackSize: 4 gives 4, and 25 gives 10. A
    /// negative oldest id gives a negative size, which InitNextCommentsButton treats as nothing to
    /// load.
    /// </summary>
    private int NextCommentBatchSize()
    {
        if (oldestCommentId < commentPackSize)
        {
            return oldestCommentId;
        }
        else
        {
            return commentPackSize;
        }
    }

    /// <summary>
    /// Destroy is deferred, so childCount and GetChild(i) stay valid through the loop. The children
    /// are then detached, so they no longer count while they wait for the end of the frame.
    /// </summary>
    private void ClearContainer()
    {
        int childCount = container.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
        container.DetachChildren();
    }

    public void OnEditCommentText(string value)
    {
        myCommentText.text = Utils.RegexSingleLine(value);
    }

    /// <summary>
    /// After Utils.RegexReplaceMultipleWhitespaces, one leading space is removed and a trailing one
    /// is kept.
    /// </summary>
    public void OnEndEditCommentText(string value)
    {
        string str = Utils.RegexReplaceMultipleWhitespaces(value);
        if (str.StartsWith(" "))
        {
            str = str.Remove(0, 1);
        }
        myCommentText.text = str;
    }
}
