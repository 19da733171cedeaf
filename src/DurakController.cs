using UnityEngine;

/// <summary>
/// The card table's game: whether it has started, its phase, whether the player has played out
/// all cards, and the player's end-of-turn requests. The server's USER_TURN sets the game's state
/// and hands the player's actions to the table's bottom panel; a new game (SET_DEFAULT_GAME)
/// clears the played-out flag.
/// </summary>
public class DurakController : MonoBehaviour
{
    public static DurakController instance;

    public bool startGame;
    public GAME_STATE CurrentGameState { get; set; }
    private bool isEmptyCards;

    void Awake()
    {
        instance = this;
        Messenger<UserTurnView>.AddListener(DURAK_COMMAND.USER_TURN, InitUserTurn, gameObject);
        Messenger.AddListener(DURAK_EVENT.SET_DEFAULT_GAME, SetDefaultGame, gameObject);
    }

    private void InitUserTurn(UserTurnView turn)
    {
        startGame = turn.startGame;
        CurrentGameState = turn.state;
        InGameActionsController.instance.IsIdiot = turn.isIdiot;
        GetComponentInChildren<DurakBottomPanel>().InitUserActions(turn.actions, turn.timer, turn.leftTimer, turn.isTarget, turn.canBackCard, turn.canTakeIdiotHelp);
    }

    private void SetDefaultGame()
    {
        SetIsEmptyCards(false);
    }

    /// <summary>
    /// The player takes part in the running game: it has started and the player still holds cards.
    /// </summary>
    public bool IsActive()
    {
        return startGame && !isEmptyCards;
    }

    /// <summary>
    /// A player who has played out all cards has no turn timer.
    /// </summary>
    public bool ShowTimer()
    {
        return !isEmptyCards;
    }

    public void EndTurn()
    {
        DurakBuffer.EndTurn();
    }

    public void EndAdditionalThrow()
    {
        DurakBuffer.EndAdditionalThrow();
    }

    public void GetCards()
    {
        DurakBuffer.GetCards();
    }

    public void SetIsEmptyCards(bool value)
    {
        isEmptyCards = value;
    }
}
