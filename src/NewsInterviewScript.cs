/*
 * Builds a poll into a container. While voting is allowed each option becomes a clickable button;
 * otherwise each option becomes a result bar. A line with the total vote count is added in both
 * cases. The first response is kept, later refreshes are merged into it through
 * NewsInterviewResponse.RefreshInterview, and the view is rebuilt from the kept copy. A click
 * sends SupportBuffer.InterviewVote and disables every option button.
 */
using UnityEngine;
using UnityEngine.UI;


public class NewsInterviewScript : MonoBehaviour
{
    [SerializeField]
    private Text votedCount;
    [SerializeField]
    private Transform container;
    [SerializeField]
    private GameObject questionPrefab;
    [SerializeField]
    private GameObject progressPrefab;

    private NewsInterviewResponse initialResponse;

    public void InitInterview(NewsInterviewResponse response)
    {
        ClearContainer();

        // Only the first response is stored; after that, InitInterview rebuilds from the stored
        // copy and ignores its argument.
        if(this.initialResponse == null)
        {
            this.initialResponse = response;
        }

        if (this.initialResponse.canVote)
        {
            foreach (NewsInterviewItemResponse item in this.initialResponse.options)
            {
                GameObject questionGO = InstantiatePrefab(questionPrefab);
                questionGO.GetComponent<NewsInterviewQuestionScript>().Init(item);
                // Since C# 5 the foreach variable is a new one for each pass, so each button
                // captures and votes for its own option's index.
                questionGO.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SupportBuffer.InterviewVote(this.initialResponse.newsId, item.index);
                    DisableAllInterviewButtons();
                });
            }
        }
        else
        {
            foreach (NewsInterviewItemResponse item in this.initialResponse.options)
            {
                GameObject progressGO = InstantiatePrefab(progressPrefab);
                progressGO.GetComponent<NewsInterviewProgressScript>().Init(item);
            }
        }

        // Children are not detached by ClearContainer here, so until the end of the frame the
        // destroyed ones still count in container.childCount.
        InitCountVotedText(this.initialResponse.votesCount);
    }

    private void InitCountVotedText(int countVoted)
    {
        NumeralEndings votedEnding = new NumeralEndings("Проголосовал", string.Empty, "о", "о");
        NumeralEndings peopleEnding = new NumeralEndings("человек", string.Empty, "а", string.Empty);
        // The count is wrapped in rich-text colour and bold tags; the two words around it come
        // from NumeralEndings for that count.
        this.votedCount.text = votedEnding.PutWord(countVoted) + " <color=#7ba2c7ff><b>" + countVoted + "</b></color>" + peopleEnding.PutSpaceAndWord(countVoted);
    }

    /// <summary>
    /// The merge must come first, because InitInterview reads the stored response. InitInterview
    /// must have run once before this, since initialResponse is dereferenced.
    /// </summary>
    public void RefreshInterview(NewsInterviewResponse response)
    {
        initialResponse.RefreshInterview(response);
        InitInterview(response);
    }

    private GameObject InstantiatePrefab(GameObject prefab)
    {
        GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        // A null container only logs a warning, and SetParent(null) then leaves the new object at
        // the scene root.
        if (this.container == null)
        {
            Debug.LogWarning("container is null!");
        }
        go.transform.SetParent(this.container);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    private void DisableAllInterviewButtons()
    {
        int childCount = container.childCount;
        for (int i = 0; i < childCount; i++)
        {
            container.GetChild(i).gameObject.GetComponent<Button>().interactable = false;
        }
    }

    private void ClearContainer()
    {
        int childCount = container.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }

}
