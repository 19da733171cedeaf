using System.Collections.Generic;

/// <summary>
/// The server's answer to DURAK_COMMAND.TRASH_CARDS: the cards gone to the trash pile, shown in
/// the TRASH_CARDS popup.
/// </summary>
public class ThrashCardsResponse : PopupView
{
    public List<Card> cards = new List<Card>();

    public override POPUP_TYPE GetPopupType()
    {
        return POPUP_TYPE.TRASH_CARDS;
    }
}
