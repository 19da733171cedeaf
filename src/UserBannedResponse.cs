using System;

/// <summary>
/// The server's USER_BANNED message.
/// </summary>
[Serializable]
public class UserBannedResponse
{
    public bool banned;

    public bool IsBanned()
    {
        return banned;
    }
}
