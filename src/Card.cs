using System;

/// <summary>
/// A card: its suit and rank, and whether it is the active (focused) card of the player's hand.
/// </summary>
[Serializable]
public class Card
{
    public SUIT suit;
    public RANK rank;
    public bool active;
}
