/// <summary>
/// The table's phase. Starts at 1, so default(GAME_STATE), which is 0, is no phase.
/// </summary>
public enum GAME_STATE
{
    DEAL_CARDS = 1,
    ADDITIONAL_THROW_AFTER_ADD_ON_HANDS
}
