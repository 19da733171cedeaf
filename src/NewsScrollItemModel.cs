/// <summary>
/// Holds one news card's data for the scroll list: its preview, its news id and two cached heights,
/// where -1 means not measured. lastSize keeps the last measured height while estimatedSize is
/// reset.
/// </summary>
public class NewsScrollItemModel
{
    public NewsItemPreview  newsItemPreview;
    public float            estimatedSize   = -1f;
    public float            lastSize        = -1f;
    public int              newsId          = -1;

    public NewsScrollItemModel(NewsItemPreview newsItemPreview)
    {
        this.newsItemPreview  = newsItemPreview;
        this.newsId           = newsItemPreview.id;
    }

    /// <summary>
    /// When the preview reports a change, estimatedSize is reset so the next display measures the
    /// card again.
    /// </summary>
    public void RefreshComments(NewsCommentsItemResponse response)
    {
        if (this.newsItemPreview.RefreshComments(response))
        {
            this.estimatedSize = -1f;
        }
    }

    public void RefreshInterview(NewsInterviewResponse response)
    {
        if (this.newsItemPreview.RefreshInterview(response))
        {
            this.estimatedSize = -1f;
        }
    }

}
