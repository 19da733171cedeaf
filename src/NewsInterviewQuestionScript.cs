/*
 * Shows one votable poll option and keeps its index, which NewsInterviewScript sends when the
 * option is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsInterviewQuestionScript : MonoBehaviour
{
    [SerializeField]
    private Text text;
    public int index;

    public void Init(NewsInterviewItemResponse response)
    {
        this.index = response.index;
        text.text = response.text;
    }
}
