/*
 * Plays the shared button-click sound when this Button is clicked, but only if the button was
 * interactable when the press began.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class ClickSoundScript : MonoBehaviour, IPointerClickHandler, IPointerDownHandler {
    private Button button { get { return GetComponent<Button>(); } }
    private bool onPointerDownBtnInteractable;

    public void OnPointerClick(PointerEventData eventData) {
        PlaySound();
    }

    public void OnPointerDown(PointerEventData eventData) {
        // The interactable state is captured at press time, and PlaySound later checks this stored
        // value instead of the button's current state.
        onPointerDownBtnInteractable = button.interactable;
    }

    private void PlaySound() {
        if (AudioScript.Instance != null && onPointerDownBtnInteractable) {
            AudioScript.Instance.Play(AudioScript.Instance.ButtonClick);
        }
    }
}
