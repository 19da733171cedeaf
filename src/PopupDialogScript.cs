/*
 * Chat popup for a single conversation with one user. InitItems shows the avatar, name and online
 * status, then rebuilds the message list from the response. Messenger events add single messages
 * to the bottom and refresh the conversation when the count of new conversations changes. Sending
 * goes through MessageBuffer, and the sent message comes back as an event. withUserId links these
 * calls and is marked read when the popup is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PopupDialogScript : Popup<SingleDialogResponse>
{
    public int maxNickNameLength = 38;

    [SerializeField]
    private GameObject parentGO;
    
    [SerializeField]
    private GameObject avatarGO;
    [SerializeField]
    private GameObject nameTextGO;
    [SerializeField]
    private GameObject onlineTextGO;
    [SerializeField]
    private GameObject onlineUnderlineImgGO;
    [SerializeField]
    private GameObject containerGO;
    
    [SerializeField]
    private GameObject myMsgItemPrefab;
    [SerializeField]
    private GameObject notMyMsgItemPrefab;
    
    [SerializeField]
    private GameObject insertionsButtonGO;
    [SerializeField]
    private GameObject inputFieldGO;
    [SerializeField]
    private GameObject smilesButtonGO;
    [SerializeField]
    private GameObject sendMessageButtonGO;
    [SerializeField]
    private GameObject iosBackButtonGO;

    [SerializeField]
    private Image avatarImg;

    [SerializeField]
    private Image avatarFrameImage;

    [SerializeField]
    private AvatarGroupScript avatarGroupScript;

    [SerializeField]
    private GameObject waitingForResponseGO;

    /// <summary>
    /// Stays -1 until InitItems has run, so any event or send handled before that uses -1 as the
    /// user id.
    /// </summary>
    private int withUserId = -1;

    private List<SingleDialogItemResponse> messages;

    private Action readyToShow;

    [SerializeField]
    private Sprite OnlineImg;
    [SerializeField]
    private Sprite OfflineImg;

    private void Awake()
    {   
        messages = new List<SingleDialogItemResponse>();

        InitButtons();

        // A change in the new-conversation count triggers a fetch of the last message, and that
        // message arrives through LAST_CONV_MESSAGE into ReceiveDialogItem.
        Messenger<int>.AddListener (MESSAGES_COMMAND.COUNT_CONV_NEW, ReceiveConversationsCount, gameObject);
        Messenger<SingleDialogItemResponse>.AddListener (MESSAGES_COMMAND.SEND_MESSAGE_TO_USER, ReceiveDialogItem, gameObject);
        Messenger<SingleDialogItemResponse>.AddListener (MESSAGES_COMMAND.LAST_CONV_MESSAGE, ReceiveDialogItem, gameObject);
    }

    /// <summary>
    /// On close, marks this conversation as read and asks for a fresh count of all new
    /// conversations so other views can update.
    /// </summary>
    private void OnDestroy()
    {
        MessageBuffer.MarkConvAsRead(withUserId);
        MessageBuffer.GetCountConvNew(MESSAGE_VIEW_STATUS.ALL);
    }

    protected override void InitItems(SingleDialogResponse response)
    {
        AvatarManager.Instance.GetAvatarGroup(response.avatar, avatarGroupScript, false);

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            iosBackButtonGO.SetActive(true);
            iosBackButtonGO.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                PopupManager.instance.BackAction();
            });
        }
        SetName(response.userName);

        if (response.isOnline)
        {
            onlineUnderlineImgGO.GetComponentInChildren<Image>().sprite = OnlineImg;
            onlineTextGO.GetComponentInChildren<Text>().text = "ONLINE";
        }
        else
        {
            onlineUnderlineImgGO.GetComponentInChildren<Image>().sprite = OfflineImg;
            onlineTextGO.GetComponentInChildren<Text>().text = "OFFLINE";
        }
        ReceiveDialogItems(response);

        withUserId = response.withUserId;
    }

    /// <summary>
    /// Cuts names that are too long so they end in an ellipsis and stay within the limit. With the
    /// default of 38, a 40-character name keeps its first 35 characters plus "...", giving 38.
    /// </summary>
    private void SetName(string name)
    {
        if (name.Length > maxNickNameLength)
        {
            name = name.Substring(0, maxNickNameLength - 3);
            name += "...";
 
        }
        nameTextGO.GetComponentInChildren<Text>().text = name;
    }

    /// <summary>
    /// The count itself is ignored. Any change only triggers a request for the latest message of
    /// the open conversation.
    /// </summary>
    private void ReceiveConversationsCount(int count)
    {
        MessageBuffer.GetLastConvMessage(withUserId);
    }

    private void ClearContainer()
    {
        // The child count is read once before the loop. Destroy is deferred until the end of the
        // frame, so the indices stay valid while the loop runs.
        for (int i = containerGO.transform.childCount, j = 0; j < i; j++)
        {
            Destroy(containerGO.transform.GetChild(j).gameObject);
        }
    }

    private void ReceiveDialogItems(SingleDialogResponse response)
    {
        ClearContainer();
        SetIsOnlineStatus(response.isOnline);
        foreach (var dialogItem in response.items)
        {
            bool responseFromMe = dialogItem.isMyMsg;
            GameObject dialogGO = InstantiateDialogItem(dialogItem, responseFromMe);
            // Each item is moved to the front, which reverses the response order. For items A, B,
            // C the container ends up as C, B, A, so the first item in the list shows at the
            // bottom.
            dialogGO.transform.SetAsFirstSibling();
        }
        StartCoroutine(MoveDialogToBottom());
    }

    /// <summary>
    /// Waits three frames so the layout can size the new messages before scrolling. A normalized
    /// vertical position of 0 is the bottom of the ScrollRect. One frame later the waiting
    /// indicator is hidden.
    /// </summary>
    private IEnumerator MoveDialogToBottom()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        gameObject.GetComponentsInChildren<ScrollRect>()[0].verticalNormalizedPosition = 0;
        yield return new WaitForEndOfFrame();
        waitingForResponseGO.SetActive(false);
    }

    private void DialogErrorAction()
    {
        ClosePopup();
    }

    private void ReceiveDialogItem(SingleDialogItemResponse response)
    {
       
        
        // An own message with empty text counts as a failed send. It queues an error dialog, and
        // DialogErrorAction closes the popup when that dialog is used.
        if (response.message.Length == 0 && response.isMyMsg)
        {
            var errorDialog = new ChooseDialogWithActionView("Сообщение", "Невозможно отправить сообщение. \n Попробуйте написать игроку позже.", DialogErrorAction);
            errorDialog.addToQueue();
        }
        else
        {
            bool responseFromMe = response.isMyMsg;
            SetIsOnlineStatus(response.isOnline);
            GameObject dialogGO = InstantiateDialogItem(response, responseFromMe);
            dialogGO.transform.SetAsLastSibling();
            StartCoroutine(MoveDialogToBottom());
        }
    }

    private void SetIsOnlineStatus(bool isOnline)
    {
        string onlineText = isOnline ? "ONLINE" : "OFFLINE";
        Sprite isOnlineSprite = isOnline ? OnlineImg : OfflineImg;
        onlineTextGO.GetComponent<Text>().text = onlineText;
        onlineUnderlineImgGO.GetComponent<Image>().sprite = isOnlineSprite;
    }

    private void InitButtons()
    {
        sendMessageButtonGO.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            OnSendMsgPressed();
        });
    }

    private void OnSendMsgPressed()
    {
        var text = inputFieldGO.GetComponentInChildren<InputField>().text;
        // Text that is only whitespace is not sent and stays in the field. The list is still
        // scrolled to the bottom either way.
        if (text.Trim().Length > 0)
        {
            inputFieldGO.GetComponentInChildren<InputField>().text = string.Empty;
            MessageBuffer.SendMessageToUser(withUserId, text);
        }
        StartCoroutine(MoveDialogToBottom());
    }

    private GameObject InstantiateDialogItem(SingleDialogItemResponse dialogItem, bool isMyDialog)
    {
        GameObject prefab = isMyDialog ? myMsgItemPrefab : notMyMsgItemPrefab;

        var messageGO = Instantiate(prefab, Vector3.zero, Quaternion.identity);

        Transform messageTransform = messageGO.transform;
        // Parented after creation, so the local scale and position are reset to fit the container.
        messageTransform.SetParent(containerGO.transform);
        messageTransform.localScale = Vector3.one;
        messageTransform.localPosition = Vector3.zero;

        messageGO.GetComponentInChildren<DialogElementScript>().InitItems(dialogItem);

        return messageGO;
    }

    /// <summary>
    /// Writes the edited value back through Utils.RegexSingleLine, so the field always holds the
    /// processed text.
    /// </summary>
    public void OnEditMessageText(string value)
    {
        inputFieldGO.GetComponent<InputField>().text = Utils.RegexSingleLine(value);
    }

}
