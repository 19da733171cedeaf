/*
 * Sends the journey and slot commands to the server through NetworkController; only the spin
 * carries data.
 */
using DurakNetwork;

/// <summary>
/// The journey slots' requests to the server.
/// </summary>
public static class JourneyBuffer
{
    public static void GetJourney()
    {
        NetworkController.Send(JOURNEY_COMMAND.GET_JOURNEY);
    }

    public static void GetSlots()
    {
        NetworkController.Send(JOURNEY_COMMAND.JOURNEY_GET_SLOTS);
    }

    public static void SlotsSpin(int bet)
    {
        // The bet goes as the bet member of an anonymous object.
        NetworkController.Send(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN, new { bet = bet });
    }

    public static void ResetVaultQuest()
    {
        NetworkController.Send(JOURNEY_COMMAND.JOURNEY_RESET_VAULT_QUEST);
    }
}
