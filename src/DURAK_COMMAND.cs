/// <summary>
/// The card table's messages, 1000 to 1008 (a range no other command uses). TRASH_CARDS is both
/// the request for the trash pile and its reply; USER_TURN is the server's message for the
/// player's turn (UserTurnView).
/// </summary>
public enum DURAK_COMMAND
{
    TEXT_MESSAGE = 1000,
    TRASH_CARDS,
    NEED_HELP,
    BACK_CARD,
    CONFIRMED_FROM_USER,
    END_TURN,
    END_ADDITIONAL_THROW,
    GET_CARDS,
    USER_TURN
}
