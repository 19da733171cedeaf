using System;
using UnityEngine;

/// <summary>
/// The sharper (cheat) mark over a card: shown with its animation by Enable; the animation's
/// End event hides it and runs the action set with SetEndAnimAction.
/// </summary>
public class SharperCard : MonoBehaviour
{
    private Action endAnimAction;

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public void SetEndAnimAction(Action action)
    {
        endAnimAction = action;
    }

    void End()
    {
        Disable();
        if (endAnimAction != null)
        {
            endAnimAction();
        }
    }
}
