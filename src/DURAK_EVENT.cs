/// <summary>
/// Events of the card table: SET_DEFAULT_GAME resets the table's panels, ENABLE_WIN_CROWN (bool)
/// shows or hides the player's win crown.
/// </summary>
public enum DURAK_EVENT
{
    SET_DEFAULT_GAME,
    ENABLE_WIN_CROWN
}
