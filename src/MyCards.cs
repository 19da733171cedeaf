using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's hand: its cards (their objects under this one), the focused card, and CanMove,
/// true while the player moves a card, when no other card takes the focus.
/// </summary>
public class MyCards : MonoBehaviour
{
    public static MyCards Instance { get; private set; }

    public bool CanMove { get; set; }
    public readonly List<Card> cards = new List<Card>();
    private Card focusedCard;

    void Awake()
    {
        Instance = this;
    }

    public GameObject AddCard(Card card, GameObject prefab)
    {
        cards.Add(card);
        return CardManager.getInstance().instantinateCard(card, prefab, transform);
    }

    public int GetMyCardsCount()
    {
        return cards.Count;
    }

    /// <summary>
    /// The card becomes the hand's one active card.
    /// </summary>
    public void SetFocusedCard(Card card)
    {
        if (focusedCard != null)
        {
            focusedCard.active = false;
        }
        focusedCard = card;
        card.active = true;
    }
}
