using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the cards' objects and knows each one's card by the object's instance id.
/// </summary>
public class CardManager
{
    private static CardManager instance;
    private readonly Dictionary<int, Card> cards = new Dictionary<int, Card>();

    public static CardManager getInstance()
    {
        if (instance == null)
        {
            instance = new CardManager();
        }
        return instance;
    }

    public GameObject instantinateCard(Card card, GameObject prefab, Transform parent)
    {
        GameObject go = Object.Instantiate(prefab, parent);
        cards[go.GetInstanceID()] = card;
        return go;
    }

    /// <summary>
    /// Null when the object is no card's.
    /// </summary>
    public Card getInstantinatedCard(int instanceId)
    {
        Card card;
        cards.TryGetValue(instanceId, out card);
        return card;
    }
}
