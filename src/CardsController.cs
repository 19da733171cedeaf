/*
 * Keeps the last awakened instance and checks whether MyCards holds a card.
 */
using UnityEngine;

/// <summary>
/// Where the table's cards are.
/// </summary>
public class CardsController : MonoBehaviour
{
    public static CardsController Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public bool IsMyHandContainsCard(Card card)
    {
        // False whenever no MyCards instance exists.
        return MyCards.Instance != null && MyCards.Instance.cards.Contains(card);
    }
}
