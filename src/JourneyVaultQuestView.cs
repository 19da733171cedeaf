using System;

/// <summary>
/// The vault's fill. It fills only at bets from minBet up and opens once full.
/// </summary>
[Serializable]
public class JourneyVaultQuestView
{
	public int currentProgress;
	public int maxProgress;
	public int minBet;
}
