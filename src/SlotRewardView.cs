using System;
using System.Collections.Generic;

/// <summary>
/// The server's SPIN_SLOT reply: the prize and each reel's winning sectorId, in reel order.
/// </summary>
[Serializable]
public class SlotRewardView
{
    public long totalReward;
    public List<int> winSectors;
}
