/// <summary>
/// A text for the debug popup.
/// </summary>
public class DebugPopupView : PopupView
{
    public string text;

    public override POPUP_TYPE GetPopupType()
    {
        return POPUP_TYPE.DEBUG;
    }
}
