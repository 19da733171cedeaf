/*
 * Debug popup that shows the view's text and lets callers append lines to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupDebug : Popup<DebugPopupView>
{
    [SerializeField]
    private Text text;

    protected override void InitItems(DebugPopupView view)
    {
        if (!Debug.isDebugBuild)
        {
            ClosePopup();
        }
        text.text = view.text;
    }

    public void AddText(string text)
    {
        this.text.text += " \n " + text;
    }

}
