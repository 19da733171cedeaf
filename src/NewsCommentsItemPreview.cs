using System;

/// <summary>
/// One comment: its index in the entry's comments (from 0), author, server time and text.
/// </summary>
[Serializable]
public class NewsCommentsItemPreview
{
    public int commentIndex;
    public AvatarView avatar;
    public string nickName;
    public string date;
    public string text;
}
