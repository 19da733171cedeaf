/*
 * Shows a login popup in two states. InitItems fills the header and message from the view's error
 * code. WaitLogin turns the same popup into a waiting notice with the confirm button hidden. Close
 * handlers are attached once in Awake, so they exist before either state is set up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LoginFailPopupScript : Popup<LoginFailPopupView>
{
    [SerializeField] private GameObject parentGO;
    [SerializeField] private GameObject closeButtonGO;
    [SerializeField] private GameObject functionTextGO;
    [SerializeField] private GameObject popupHeader;
    [SerializeField] private GameObject confirmButtonGO;

    /// <summary>
    /// Listeners are attached here once rather than in InitItems, so reinitialising the popup does
    /// not add duplicate close handlers.
    /// </summary>
    private void Awake()
    {
        InitButtons();
    }

    void InitButtons()
    {
        confirmButtonGO.GetComponent<Button>().onClick.AddListener(() =>
        {
            ClosePopup();
        });

        parentGO.GetComponent<Button>().onClick.AddListener(() =>
        {
            ClosePopup();
        });

        closeButtonGO.GetComponent<Button>().onClick.AddListener(() =>
        {
            ClosePopup();
        });
    }

    /// <summary>
    /// Removes the confirm and background handlers, so tapping them does nothing while waiting. The
    /// close button keeps its listener from InitButtons and can still dismiss the popup.
    /// </summary>
    public void WaitLogin()
    {
        popupHeader.GetComponent<Text>().text = "Ожидание входа";
        functionTextGO.GetComponent<Text>().text = "Ожидание ответа сервера...";
        confirmButtonGO.GetComponent<Button>().onClick.RemoveAllListeners();
        parentGO.GetComponent<Button>().onClick.RemoveAllListeners();
        confirmButtonGO.SetActive(false);
    }

    protected override void InitItems(LoginFailPopupView view)
    {
        popupHeader.GetComponent<Text>().text = "Ошибка входа";
        string text = string.Empty;
        // The raw error value is cast to LOGIN_ERROR. Any value outside the listed cases falls to
        // the default message, which is the same text as UNKNOWN.
        switch ((LOGIN_ERROR)view.error)
        {
            case LOGIN_ERROR.UNKNOWN:
                text = "Неизвестная ошибка";
                break;
            case LOGIN_ERROR.NO_CONNECTION:
                text = "Отсутствует соединение с сервером.";
                break;
            case LOGIN_ERROR.ERROR_LOGIN:
                text = "Неправильный логин.";
                break;
            case LOGIN_ERROR.ERROR_PASS:
                text = "Неправильный пароль.";
                break;
            case LOGIN_ERROR.USER_IS_BUSY:
                text = "Аккаунт уже используется.";
                break;
            default:
                text = "Неизвестная ошибка";
                break;
        }
        functionTextGO.GetComponent<Text>().text = text;
    }
}
