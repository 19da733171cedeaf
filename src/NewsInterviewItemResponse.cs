using System;

/// <summary>
/// One poll option: its index (sent when voting), text, share of the votes in percent (0-100) and
/// number of votes.
/// </summary>
[Serializable]
public class NewsInterviewItemResponse
{
    public int index;
    public string text;
    public int percent;
    public int votesCount;
}
