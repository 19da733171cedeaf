using System;

/// <summary>
/// One symbol on a reel, with its sprite for an available reel and for a locked or blurred one.
/// </summary>
[Serializable]
public class SlotSectorView
{
    public int sectorId;
    public string activeUrl;
    public string inactiveUrl;
}
