using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The TRASH_CARDS popup: one item a card of the trash pile, showing its rank and suit.
/// </summary>
public class TrashCardsPopupScript : Popup<ThrashCardsResponse>
{
    [SerializeField]
    private Transform content;
    [SerializeField]
    private Text itemPrefab;

    protected override void InitItems(ThrashCardsResponse view)
    {
        foreach (Card card in view.cards)
        {
            Text item = Instantiate(itemPrefab, content);
            item.text = card.rank.ToString().TrimStart('_') + " " + card.suit;
        }
    }
}
