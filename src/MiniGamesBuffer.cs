/*
 * Sends the slot mini-game's requests: each method passes one MINI_GAMES_COMMAND to
 * NetworkController.Send with no payload and returns at once. Nothing here reads a reply.
 */
using DurakNetwork;

/// <summary>
/// The slot mini-game's requests to the server.
/// </summary>
public static class MiniGamesBuffer
{
    public static void GetSlotMiniGame()
    {
        NetworkController.Send(MINI_GAMES_COMMAND.SLOT_MINI_GAME);
    }

    public static void SpinSlot()
    {
        NetworkController.Send(MINI_GAMES_COMMAND.SPIN_SLOT);
    }

    public static void SpinEnded()
    {
        NetworkController.Send(MINI_GAMES_COMMAND.SPIN_ENDED);
    }

    public static void BuySlotSpins()
    {
        NetworkController.Send(MINI_GAMES_COMMAND.BUY_SLOT_SPIN);
    }

    public static void GetSlotItemsInfo()
    {
        NetworkController.Send(MINI_GAMES_COMMAND.SLOT_ITEM_INFO);
    }
}
