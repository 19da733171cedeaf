using UnityEngine;

/// <summary>
/// The table's container for cards in flight: a card moving to a target object stays under
/// MovementCards until it arrives.
/// </summary>
public class MovingCardsContainer : MonoBehaviour
{
    public static MovingCardsContainer Instance { get; private set; }

    public Transform MovementCards;

    void Awake()
    {
        Instance = this;
    }
}
