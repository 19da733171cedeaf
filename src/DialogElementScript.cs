using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One message in the chat: its text and when it was sent.
/// </summary>
public class DialogElementScript : MonoBehaviour
{
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Text dateText;

    public void InitItems(SingleDialogItemResponse item)
    {
        messageText.text = item.message;
        dateText.text = item.date;
    }
}
