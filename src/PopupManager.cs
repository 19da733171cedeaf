using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows queued popups one at a time, each from the prefab of its type, under this object.
/// </summary>
public class PopupManager : MonoBehaviour
{
    [Serializable]
    public class PopupPrefab
    {
        public POPUP_TYPE type;
        public GameObject prefab;
    }

    public static PopupManager instance;

    [SerializeField]
    private List<PopupPrefab> prefabs = new List<PopupPrefab>();

    private readonly Queue<PopupView> queue = new Queue<PopupView>();
    private GameObject current;
    /// <summary>Dialogs shown over the current popup, the last on top.</summary>
    private readonly List<GameObject> over = new List<GameObject>();

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        Messenger<PopupView>.AddListener(POPUP_EVENT.ADD_POPUP_TO_QUEUE, AddToQueue, gameObject);
        // Server messages whose data is a popup view open that popup.
        Messenger<LowBalanceView>.AddListener(SHOP_COMMAND.LOW_BALANCE, v => v.addToQueue(), gameObject);
        Messenger<LoginFailPopupView>.AddListener(LOGIN_COMMAND.LOGIN_FAIL, v => v.addToQueue(), gameObject);
        Messenger<SingleDialogResponse>.AddListener(MESSAGES_COMMAND.CONV_MESSAGES, v => v.addToQueue(), gameObject);
        Messenger<NewsResponse>.AddListener(SUPPORT_COMMAND.GET_SOME_NEWS, v => v.addToQueue(), gameObject);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void AddToQueue(PopupView view)
    {
        if (current != null && view.GetPopupType() == POPUP_TYPE.DIALOG_WITH_ACTION)
        {
            // A dialog with an action acts on the open popup, so it shows at once over it.
            Show(view, false);
            return;
        }
        queue.Enqueue(view);
        if (current == null)
        {
            ShowNext();
        }
    }

    private void ShowNext()
    {
        current = null;
        while (current == null && queue.Count > 0)
        {
            Show(queue.Dequeue(), true);
        }
    }

    /// <summary>
    /// Makes the view's popup from its type's prefab, as the current one or over it, and fills it.
    /// </summary>
    private void Show(PopupView view, bool asCurrent)
    {
        PopupPrefab entry = prefabs.Find(p => p.type == view.GetPopupType());
        if (entry == null)
        {
            Debug.LogError("PopupManager >> no prefab for " + view.GetPopupType());
            return;
        }
        GameObject popup = Instantiate(entry.prefab, transform);
        if (asCurrent)
        {
            current = popup;
        }
        else
        {
            over.Add(popup);
        }
        popup.GetComponent<IPopup>().Init(view);
    }

    /// <summary>
    /// Closes the current popup and shows the next one in the queue.
    /// </summary>
    public void DestroyPopup()
    {
        if (current != null)
        {
            Destroy(current);
        }
        ShowNext();
    }

    /// <summary>
    /// Closes this popup: the current one as DestroyPopup does, one shown over it alone.
    /// </summary>
    public void ClosePopup(GameObject popup)
    {
        if (popup == current)
        {
            DestroyPopup();
        }
        else
        {
            Destroy(popup);
        }
    }

    /// <summary>
    /// The back key: closes the dialog shown over the current popup, else the current popup, or
    /// tells the screen when none is open.
    /// </summary>
    public void BackAction()
    {
        over.RemoveAll(p => p == null);
        if (over.Count > 0)
        {
            Destroy(over[over.Count - 1]);
            over.RemoveAt(over.Count - 1);
        }
        else if (current != null)
        {
            DestroyPopup();
        }
        else
        {
            Messenger.Broadcast(POPUP_EVENT.ON_BACK_BUTTON_PRESSED);
        }
    }
}
