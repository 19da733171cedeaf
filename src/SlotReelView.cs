using System;
using System.Collections.Generic;

/// <summary>
/// One reel of the slot mini-game. A locked reel shows the image and rank that unlock it.
/// </summary>
[Serializable]
public class SlotReelView
{
    public bool available;
    public string requiredUrl;
    public string requiredRank;
    public List<SlotSectorView> sectors;
}
