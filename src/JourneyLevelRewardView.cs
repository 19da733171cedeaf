using System;

/// <summary>
/// A journey level's reward. The slots only pass it on when they close
/// (JOURNEY_EVENT.JOURNEY_SLOTS_CLOSING); the journey map shows it.
/// </summary>
[Serializable]
public class JourneyLevelRewardView
{
}
