using System;
using System.Collections.Generic;

/// <summary>
/// MESSAGES_COMMAND.CONV_MESSAGES: a conversation with one player, for the chat popup.
/// </summary>
[Serializable]
public class SingleDialogResponse : PopupView
{
    public AvatarView avatar;
    public string userName;
    public bool isOnline;
    public List<SingleDialogItemResponse> items = new List<SingleDialogItemResponse>();
    public int withUserId;

    public override POPUP_TYPE GetPopupType()
    {
        return POPUP_TYPE.SINGLE_DIALOG;
    }
}
