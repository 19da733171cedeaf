using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a ChooseDialogWithActionView; its button runs the action, then closes the popup.
/// </summary>
public class ChooseDialogWithActionPopupScript : Popup<ChooseDialogWithActionView>
{
    [SerializeField]
    private Text headerText;
    [SerializeField]
    private Text text;
    [SerializeField]
    private Button actionButton;

    protected override void InitItems(ChooseDialogWithActionView view)
    {
        headerText.text = view.header;
        text.text = view.text;
        actionButton.onClick.AddListener(() =>
        {
            view.action();
            ClosePopup();
        });
    }
}
