using System;
using System.Collections.Generic;

/// <summary>
/// A spin's result: winSectorIds holds the sector that stops in the middle row of each reel,
/// winSectors the winning visible cells (three per reel, counted from 0), lines the win lines.
/// </summary>
[Serializable]
public class JourneySpinRewardView
{
	public List<int> winSectorIds;
	public int winPrize;
	public List<int> lines;
	public bool bigWin;
	public bool freeSpins;
	public List<int> winSectors;
}
