using System;

/// <summary>
/// A message with a header and one button that runs the action.
/// </summary>
public class ChooseDialogWithActionView : PopupView
{
    public string header;
    public string text;
    public Action action;

    public ChooseDialogWithActionView(string header, string text, Action action)
    {
        this.header = header;
        this.text = text;
        this.action = action;
    }

    public override POPUP_TYPE GetPopupType()
    {
        return POPUP_TYPE.DIALOG_WITH_ACTION;
    }
}
