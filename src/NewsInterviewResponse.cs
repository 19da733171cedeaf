using System;
using System.Collections.Generic;

/// <summary>
/// A news entry's poll: the options as buttons while canVote is set, as results otherwise
/// (SUPPORT_COMMAND.INTERVIEW_UPDATE brings the results).
/// </summary>
[Serializable]
public class NewsInterviewResponse
{
    public int newsId;
    public bool canVote;
    public List<NewsInterviewItemResponse> options = new List<NewsInterviewItemResponse>();
    public int votesCount;
    public string questionText;

    /// <summary>
    /// Takes the other's vote state and counts, option by option (by index). Returns whether
    /// anything changed.
    /// </summary>
    public bool RefreshInterview(NewsInterviewResponse other)
    {
        if (other == null)
        {
            return false;
        }
        bool changed = canVote != other.canVote || votesCount != other.votesCount;
        canVote = other.canVote;
        votesCount = other.votesCount;
        foreach (NewsInterviewItemResponse option in other.options)
        {
            NewsInterviewItemResponse mine = options.Find(o => o.index == option.index);
            if (mine == null)
            {
                options.Add(option);
                changed = true;
            }
            else if (mine.percent != option.percent || mine.votesCount != option.votesCount)
            {
                mine.percent = option.percent;
                mine.votesCount = option.votesCount;
                changed = true;
            }
        }
        return changed;
    }
}
