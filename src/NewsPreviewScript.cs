/*
 * Fills one news card from a NewsItemPreview: the time, the topic, the unescaped text in
 * TextMeshPro, and optional comments and poll sections whose GameObjects are switched on only when
 * the preview carries their data. Later updates arrive through RefreshComments and
 * RefreshInterview, which forward to NewsCommentsScript and NewsInterviewScript. newsId lets the
 * scroll adapter check that a view still shows the news it expects.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

#pragma warning restore 649

using TMPro;

public class NewsPreviewScript : MonoBehaviour
{
    [SerializeField]
    private Text                   header;
    [SerializeField]
    private Text                   time;
    [SerializeField]
    private Text                   text;
    [SerializeField]
    private TextMeshProUGUI        tmpText;
    [SerializeField]
    public NewsCommentsScript      comments;
    [SerializeField]
    private GameObject             commentsGO;
    [SerializeField]
    private NewsInterviewScript    interview;
    [SerializeField]
    private GameObject             interviewGO;

    public int newsId   = -1;

    /// <summary>
    /// Appends the poll question to the card text in colour, so it must run after InitItems has set
    /// tmpText.text, or it would be overwritten.
    /// </summary>
    private void InitInterview(NewsInterviewResponse interviewResponse)
    {
        if (interviewResponse.questionText != null && interviewResponse.questionText.Length > 0)
        {
            tmpText.text += " <color=#ffd34dff>" + interviewResponse.questionText + "</color>";
        }
        interviewGO.SetActive(true);
        interview.InitInterview(interviewResponse);
    }

    public bool RefreshComments(NewsCommentsItemResponse commentsResponse)
    {
        // The comments section is switched on even if it was hidden, and the comments script's
        // answer about re-measuring is passed back to the caller.
        commentsGO.SetActive(true);
        return comments.RefreshComments(commentsResponse);
    }

    public void RefreshInterview(NewsInterviewResponse response)
    {
        if (response != null && response.ToString().Length > 8)
        {
            interviewGO.SetActive(true);
            interview.RefreshInterview(response);
        }
        else
        {
            interviewGO.SetActive(false);
        }
    }

    /// <summary>
    /// A negative id only sets a fixed header and leaves every other field as it was.
    /// </summary>
    public void InitItems(NewsItemPreview preview)
    {
        if (preview.id >= 0)
        {
            time.text = preview.time;

            this.newsId = preview.id;
            header.text = preview.topic;
            string txt = preview.previewText;
            // Turns escape sequences such as \n in the stored text into real characters before
            // TextMeshPro shows it. A text with a backslash that starts no escape is shown as stored.
            try
            {
                txt = Regex.Unescape(txt);
            }
            catch (System.ArgumentException)
            {
            }
            tmpText.text = txt;
            if (preview.comments != null)
            {
                commentsGO.SetActive(true);
                comments.InitComments(newsId, preview.comments);
            }
            else
            {
                commentsGO.SetActive(false);
            }
            if (preview.interview != null)
            {
                InitInterview(preview.interview);
            }
            else
            {
                interviewGO.SetActive(false);
            }
        }
        else
        {
            header.text = "ОШИБКА";
        }
    }
}
