using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A bet step button. It acts on pointer down and reports pressed while held, so that
/// JourneySlotsBet can repeat the step; turning it off ends the hold.
/// </summary>
[RequireComponent(typeof(Button))]
public class JourneyBetButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public bool pressed;
	public System.Action OnClick;

	Button button { get { return GetComponent<Button>(); } }

	public void SetListener(System.Action call) {
		OnClick = call;
	}

	public void setButtonInteractable(bool interactable) {
		button.interactable = interactable;
	}

	void Update() {
		// Turning the button off ends the hold from the next frame, so that the checker a click
		// starts sees it pressed and can clear itself in JourneySlotsBet.
		if(!button.interactable) {
			pressed = false;
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		if(button.interactable && OnClick != null) {
			pressed = true;
			PlayClickSound();
			OnClick();
		}
	}

	public void OnPointerUp(PointerEventData eventData) {
		pressed = false;
	}

	public void PlayClickSound() {
		AudioScript.Instance.Play(AudioScript.Instance.ButtonClick);
	}
}
