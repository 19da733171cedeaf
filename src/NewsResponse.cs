using System;
using System.Collections.Generic;

/// <summary>
/// The news the server sends (SUPPORT_COMMAND.GET_SOME_NEWS opens the news popup with it;
/// UPDATE_NEWS brings the newer items).
/// </summary>
[Serializable]
public class NewsResponse : PopupView
{
    public List<NewsItemPreview> items = new List<NewsItemPreview>();

    public override POPUP_TYPE GetPopupType()
    {
        return POPUP_TYPE.NEWS;
    }
}
