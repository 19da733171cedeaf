using System;
using System.Collections.Generic;

/// <summary>
/// The server's SLOT_MINI_GAME message: the whole state of the slot mini-game. timer is in
/// milliseconds until the free spins come, spinTime in seconds, spinSpeed in reel heights a second.
/// </summary>
[Serializable]
public class SlotMiniGameView
{
    public long timer;
    public int spinCount;
    public int currentProgress;
    public int progressDelta;
    public int maxProgress;
    public int upgradePoints;
    public int upgradePointsReward;
    public long paidSpinPrice;
    public List<SlotReelView> reels;
    public float spinTime;
    public float spinSpeed;
}
