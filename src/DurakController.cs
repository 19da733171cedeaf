using UnityEngine;

/// <summary>
/// The card table's game: whether it has started, its phase, whether the player has played out
/// all cards, and the player's end-of-turn requests.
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
