using System;

/// <summary>
/// LOGIN_COMMAND.LOGIN_FAIL: why the sign-in failed, a LOGIN_ERROR value.
/// </summary>
[Serializable]
public class LoginFailPopupView : PopupView
{
    public int error;

    public override POPUP_TYPE GetPopupType()
    {
        return POPUP_TYPE.LOGIN_FAIL;
    }
}
