using System;

/// <summary>
/// One news entry: a negative id marks a failed one. comments and interview are null when the
/// entry has none.
/// </summary>
[Serializable]
public class NewsItemPreview
{
    public int id;
    public string time;
    public string topic;
    public string previewText;
    public NewsCommentsItemResponse comments;
    public NewsInterviewResponse interview;

    /// <summary>
    /// Merges a comments reply as the comment block would (NewsCommentSorter). Returns whether the
    /// shown or the waiting new comments changed.
    /// </summary>
    public bool RefreshComments(NewsCommentsItemResponse response)
    {
        if (comments == null || response == null || response.comments == null || response.comments.Count == 0)
        {
            return false;
        }
        int shown = comments.comments.Count;
        int waiting = comments.newComments == null ? 0 : comments.newComments.Count;
        new NewsCommentSorter(comments, response);
        return comments.comments.Count != shown || (comments.newComments == null ? 0 : comments.newComments.Count) != waiting;
    }

    /// <summary>
    /// Merges a poll update; an entry without a poll takes it as its poll. Returns whether anything
    /// changed.
    /// </summary>
    public bool RefreshInterview(NewsInterviewResponse response)
    {
        if (interview == null)
        {
            interview = response;
            return response != null;
        }
        return interview.RefreshInterview(response);
    }
}
