/*
 * Builds popup prefabs in code for PopupManager. Each public method makes a root, lays out child
 * panels, texts and buttons under it, adds the popup's script with pairs of field name and object,
 * and returns Build.Prefab(root). SINGLE_DIALOG also builds two chat-message prefabs through
 * ChatMessagePrefab. It then links the input field's edits to its dialog script.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs of the login-failure, debug, chat and dialog-with-action popups.
/// </summary>
public static partial class Prefabs
{
    public static GameObject LOGIN_FAIL()
    {
        GameObject root = Build.Root("LoginFailPopup");
        Button background = Build.Button(root, "Background");
        GameObject panel = Build.Go("Panel", root);
        Text header = Build.Text(panel, "Header");
        Text text = Build.Text(panel, "Text");
        Button confirm = Build.Button(panel, "ConfirmButton", "OK");
        Button close = Build.Button(panel, "CloseButton", "X");
        // LoginFailPopupScript takes GameObjects rather than components, so each Button and Text
        // hands over its gameObject.
        Build.Add<LoginFailPopupScript>(root, "parentGO", background.gameObject, "closeButtonGO", close.gameObject,
            "functionTextGO", text.gameObject, "popupHeader", header.gameObject, "confirmButtonGO", confirm.gameObject);
        return Build.Prefab(root);
    }

    public static GameObject DEBUG()
    {
        GameObject root = Build.Root("DebugPopup");
        // PopupDebug takes the Text component itself, unlike the login popup's GameObject fields.
        Build.Add<PopupDebug>(root, "text", Build.Text(root, "Text"));
        return Build.Prefab(root);
    }

    public static GameObject DIALOG_WITH_ACTION()
    {
        GameObject root = Build.Root("DialogWithActionPopup");
        Build.Add<ChooseDialogWithActionPopupScript>(root, "headerText", Build.Text(root, "Header"), "text", Build.Text(root, "Text"),
            "actionButton", Build.Button(root, "ActionButton", "OK"));
        return Build.Prefab(root);
    }

    public static GameObject SINGLE_DIALOG()
    {
        GameObject root = Build.Root("DialogPopup");
        GameObject background = Build.Image(root, "Background").gameObject;
        GameObject top = Build.Go("Top", root);
        GameObject avatar = Build.Go("Avatar", top);
        // The group is kept because its images are passed again below as avatarImg and
        // avatarFrameImage. Both scripts therefore point at the same Image objects.
        AvatarGroupScript avatarGroup = Build.Add<AvatarGroupScript>(avatar, "avatarImage", Build.Image(avatar, "Picture"),
            "frameImage", Build.Image(avatar, "Frame"), "flagImage", Build.Image(avatar, "Flag"));
        Text name = Build.Text(top, "Name");
        Text online = Build.Text(top, "Online");
        Image underline = Build.Image(top, "OnlineUnderline");
        Button back = Build.Button(top, "BackButton", "<");
        // The back button is built inactive, so the prefab shows no back button until something
        // turns it on.
        back.gameObject.SetActive(false);

        GameObject scroll = Build.Go("Scroll", root, 600);
        // Content gets the same 600 height as the scroll around it.
        GameObject content = Build.Go("Content", scroll, 600);
        // The content object is also the dialog's containerGO below, so message items go where the
        // ScrollRect moves them.
        Build.Add<ScrollRect>(scroll, "content", (RectTransform)content.transform);

        GameObject bottom = Build.Go("Bottom", root);
        Button insertions = Build.Button(bottom, "InsertionsButton");
        InputField input = Build.Add<InputField>(Build.Go("Input", bottom));
        Button smiles = Build.Button(bottom, "SmilesButton");
        Button send = Build.Button(bottom, "SendButton", "Отправить");
        Text waiting = Build.Text(root, "Waiting", "...");

        // Own and other players' messages use two separate prefabs, each built fresh by its own
        // ChatMessagePrefab call.
        PopupDialogScript script = Build.Add<PopupDialogScript>(root, "parentGO", background, "avatarGO", avatar,
            "nameTextGO", name.gameObject, "onlineTextGO", online.gameObject, "onlineUnderlineImgGO", underline.gameObject,
            "containerGO", content, "myMsgItemPrefab", ChatMessagePrefab("MyMessage"), "notMyMsgItemPrefab", ChatMessagePrefab("NotMyMessage"),
            "insertionsButtonGO", insertions.gameObject, "inputFieldGO", input.gameObject, "smilesButtonGO", smiles.gameObject,
            "sendMessageButtonGO", send.gameObject, "iosBackButtonGO", back.gameObject,
            "avatarImg", avatarGroup.avatarImage, "avatarFrameImage", avatarGroup.frameImage, "avatarGroupScript", avatarGroup,
            "waitingForResponseGO", waiting.gameObject, "OnlineImg", Build.Sprite("online"), "OfflineImg", Build.Sprite("offline"));
        // The listener is stored by method name on the script added above, so this step must come
        // after that Add. Each edit of the input then calls OnEditMessageText.
        input.onValueChanged.AddPersistentListener(script, "OnEditMessageText");
        return Build.Prefab(root);
    }

    /// <summary>
    /// Returns a new prefab on every call, with a DialogElementScript wired to its message and date
    /// texts.
    /// </summary>
    static GameObject ChatMessagePrefab(string name)
    {
        GameObject root = Build.Root(name);
        Build.Add<DialogElementScript>(root, "messageText", Build.Text(root, "Message"), "dateText", Build.Text(root, "Date"));
        return Build.Prefab(root);
    }
}
