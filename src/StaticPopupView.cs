using System;
using System.Collections.Generic;

/// <summary>
/// The view of a popup that carries no data of its own: one shared instance per popup type, made
/// once the user has logged in.
/// </summary>
public class StaticPopupView : PopupView
{
    private static readonly Dictionary<POPUP_TYPE, StaticPopupView> instances = new Dictionary<POPUP_TYPE, StaticPopupView>();
    private readonly POPUP_TYPE type;

    private StaticPopupView(POPUP_TYPE type)
    {
        this.type = type;
    }

    public override POPUP_TYPE GetPopupType()
    {
        return type;
    }

    public static void createInstances()
    {
        foreach (POPUP_TYPE type in Enum.GetValues(typeof(POPUP_TYPE)))
        {
            instances[type] = new StaticPopupView(type);
        }
    }
}
