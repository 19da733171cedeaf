/// <summary>
/// The card table's messages, 1000 to 1007 (a range no other command uses). TRASH_CARDS is both
/// the request for the trash pile and its reply.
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
    GET_CARDS
}
