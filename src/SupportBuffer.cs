/*
 * Sends the news requests: each method hands one SUPPORT_COMMAND to NetworkController.Send. Its
 * arguments go as the properties of an anonymous object, and CloseNews sends no payload. Nothing
 * here waits for a reply.
 */
using DurakNetwork;

/// <summary>
/// The news' requests to the server: comments, interview votes, closing and checking for news.
/// </summary>
public static class SupportBuffer
{
    public static void GetComments(int newsId, int from, int to)
    {
        NetworkController.Send(SUPPORT_COMMAND.GET_COMMENTS, new { newsId = newsId, from = from, to = to });
    }

    public static void AddNewComment(int newsId, string text)
    {
        NetworkController.Send(SUPPORT_COMMAND.ADD_COMMENT, new { newsId = newsId, text = text });
    }

    /// <summary>
    /// The index is the chosen option's NewsInterviewItemResponse.index.
    /// </summary>
    public static void InterviewVote(int newsId, int index)
    {
        NetworkController.Send(SUPPORT_COMMAND.INTERVIEW_VOTE, new { newsId = newsId, index = index });
    }

    public static void CloseNews()
    {
        NetworkController.Send(SUPPORT_COMMAND.CLOSE_NEWS);
    }

    public static void CheckForNewNews(int firstNewsId, int count)
    {
        NetworkController.Send(SUPPORT_COMMAND.UPDATE_NEWS, new { firstNewsId = firstNewsId, count = count });
    }
}
