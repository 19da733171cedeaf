using System;

/// <summary>
/// One chat message; isOnline is the partner's state when it was sent or fetched.
/// </summary>
[Serializable]
public class SingleDialogItemResponse
{
    public string message = string.Empty;
    public bool isMyMsg;
    public bool isOnline;
    public string date;
}
