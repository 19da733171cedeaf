using System;
using System.Collections.Generic;

/// <summary>
/// The slot screen's data (JOURNEY_GET_SLOTS and JOURNEY_SLOTS_SPIN). spinReward and levelReward
/// are null unless the server sends them. levelQuestTimeLeft is in milliseconds.
/// </summary>
[Serializable]
public class JourneySlotsView
{
	public bool journeyIsActive;
	public List<JourneyReelView> reels;
	public JourneySpinRewardView spinReward;
	public long levelQuestTimeLeft;
	public int freeSpins;
	public JourneyVaultQuestView vaultQuest;
	public int currentBet;
	public int balance;
	public List<int> availableBets;
	public int levelQuestCurrentProgress;
	public int levelQuestMaxProgress;
	public bool showQuestInfoOnEnter;
	public JourneyLevelRewardView levelReward;
	public string spinAudioUrl;
	public float spinTime;
	public List<JourneyPayTableItemView> payTable;
	public string levelQuestDescriptionImageUrl;
	public string levelQuestDescription;
	public List<JourneyProductView> products;
}
