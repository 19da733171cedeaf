/*
 * Shows one poll option's result: its text, its percent, its vote count and a bar scaled
 * horizontally to the percent.
 */
using UnityEngine;
using UnityEngine.UI;


public class NewsInterviewProgressScript : MonoBehaviour
{
    [SerializeField]
    private Text questionText;
    [SerializeField]
    private Text percentText;
    [SerializeField]
    private Text countVotedText;
    [SerializeField]
    private RectTransform progressScale;
    public int index;

    public void Init(NewsInterviewItemResponse response)
    {
        if (response != null)
        {
            this.index = response.index;
            questionText.text = response.text;
            percentText.text = response.percent + "%";
            countVotedText.text = "" + response.votesCount;
            // Dividing by 100 turns the percent into the bar's x scale, so 25 gives 0.25 and
            // values over 100 stretch the bar past full width.
            progressScale.localScale = new Vector3((float)response.percent / 100, 1, 1);
        }
        else
        {
            // Fills fixed sample values and leaves index and the vote count text unchanged.
            Test();
        }
    }

    private void Test()
    {
        int percent = 25;
        questionText.text = "Test Text";
        percentText.text = percent + "%";
        progressScale.localScale = new Vector3((float)percent / 100, 1, 1);
    }
}
