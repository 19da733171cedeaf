/*
 * Each method sends one DURAK_COMMAND without data through NetworkController.Send. When the link
 * is down, Send logs a warning and drops the request.
 */
using DurakNetwork;

/// <summary>
/// The card table's requests to the server.
/// </summary>
public static class DurakBuffer
{
    public static void NeedHelp()
    {
        // No data is attached, so the line carries only the command number.
        NetworkController.Send(DURAK_COMMAND.NEED_HELP);
    }

    public static void ShowTrashCards()
    {
        NetworkController.Send(DURAK_COMMAND.TRASH_CARDS);
    }

    public static void BackCard()
    {
        NetworkController.Send(DURAK_COMMAND.BACK_CARD);
    }

    public static void ConfirmedFromUser()
    {
        NetworkController.Send(DURAK_COMMAND.CONFIRMED_FROM_USER);
    }

    public static void EndTurn()
    {
        NetworkController.Send(DURAK_COMMAND.END_TURN);
    }

    public static void EndAdditionalThrow()
    {
        NetworkController.Send(DURAK_COMMAND.END_ADDITIONAL_THROW);
    }

    public static void GetCards()
    {
        NetworkController.Send(DURAK_COMMAND.GET_CARDS);
    }
}
