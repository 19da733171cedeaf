/// <summary>
/// The data a popup shows. It knows the type of its popup; addToQueue hands it to PopupManager.
/// </summary>
public abstract class PopupView
{
    public abstract POPUP_TYPE GetPopupType();

    public void addToQueue()
    {
        Messenger<PopupView>.Broadcast(POPUP_EVENT.ADD_POPUP_TO_QUEUE, this);
    }
}
