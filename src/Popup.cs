using UnityEngine;

/// <summary>
/// What PopupManager calls on a popup it shows, whatever its view type.
/// </summary>
public interface IPopup
{
    void Init(PopupView view);
}

/// <summary>
/// A popup showing a view of type T. ClosePopup closes it and lets PopupManager show the next.
/// </summary>
public abstract class Popup<T> : MonoBehaviour, IPopup where T : PopupView
{
    protected abstract void InitItems(T view);

    public void Init(PopupView view)
    {
        InitItems((T)view);
    }

    public void ClosePopup()
    {
        PopupManager.instance.ClosePopup(gameObject);
    }
}
