using System;

/// <summary>
/// A player's avatar as the server sends it: the URLs of the picture, its frame and the flag.
/// </summary>
[Serializable]
public class AvatarView
{
    public string avatarUrl;
    public string frameUrl;
    public string flagUrl;
}
