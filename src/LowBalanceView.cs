using System;
using System.Collections.Generic;

/// <summary>
/// The server's LOW_BALANCE message: the currency that ran short, the offers to get more, the sale
/// percent of one-time offers and the slots bonus (available, and milliseconds until it is ready).
/// </summary>
[Serializable]
public class LowBalanceView : PopupView
{
    public SHOP_TYPE popupType;
    public List<ShopItemResponse> items = new List<ShopItemResponse>();
    public int offerPercent;
    public bool bonusAvailable;
    public long bonusTimer;

    public override POPUP_TYPE GetPopupType()
    {
        return POPUP_TYPE.LOW_BALANCE;
    }
}
