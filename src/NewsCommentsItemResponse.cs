using System;
using System.Collections.Generic;

/// <summary>
/// A news entry's comments: the ones shown (ascending commentIndex), newer ones waiting behind the
/// new-comments button, ones hidden by collapsing, and the player's unsent draft.
/// </summary>
[Serializable]
public class NewsCommentsItemResponse
{
    public int commentsCount;
    public int newsId;
    public List<NewsCommentsItemPreview> comments;
    public List<NewsCommentsItemPreview> newComments;
    public List<NewsCommentsItemPreview> collapsedComments;
    public string myCommentText;

    public NewsCommentsItemResponse(int commentsCount, int newsId)
    {
        this.commentsCount = commentsCount;
        this.newsId = newsId;
        this.comments = new List<NewsCommentsItemPreview>();
    }
}
