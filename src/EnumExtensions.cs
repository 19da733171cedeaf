using System;

public static class EnumExtensions
{
    /// <summary>
    /// The Messenger key of an enum member: its type and name, e.g. "SLOT_EVENT.FILL_SLOT_REEL_",
    /// so members of different enums never share a key.
    /// </summary>
    public static string GetEvent(this Enum e)
    {
        return e.GetType().Name + "." + e.ToString();
    }
}
