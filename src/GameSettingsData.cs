using System;

/// <summary>
/// The player's settings as DataScript stores them under Keys.SETTINGS.
/// </summary>
[Serializable]
public class GameSettingsData
{
    public bool soundEnabled;
    public bool notificationsEnabled;
    public bool suitOrderSuit;
    public bool trumpsOnRight;
    public bool helpForIdiotEnabled;

    /// <summary>
    /// The defaults of a first start: sound and notifications on, the rest off.
    /// </summary>
    public GameSettingsData() : this(true, true, false, false, false)
    {
    }

    public GameSettingsData(bool soundEnabled, bool notificationsEnabled, bool suitOrderSuit, bool trumpsOnRight, bool helpForIdiotEnabled)
    {
        this.soundEnabled = soundEnabled;
        this.notificationsEnabled = notificationsEnabled;
        this.suitOrderSuit = suitOrderSuit;
        this.trumpsOnRight = trumpsOnRight;
        this.helpForIdiotEnabled = helpForIdiotEnabled;
    }
}
