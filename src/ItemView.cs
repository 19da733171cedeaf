using System;

/// <summary>
/// An item to show: its picture's URL and a line describing it (a chest's compensation shows it as
/// its count).
/// </summary>
[Serializable]
public class ItemView
{
    public string url = "";
    public string itemDescription = "";
}
