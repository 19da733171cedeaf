using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Pointer down spins immediately. pressed stays true only while the press is held past 1 s, until
/// it is released, and JourneySlots reads that flag to chain spins.
/// </summary>
public class JourneySlotsPlayButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public bool pressed;
	bool released;
	System.Action onClick;

	[SerializeField]
	Image freeSpinsImage;
	[SerializeField]
	Text freeSpinsText;
	[SerializeField]
	Image basicImage;
	Graphic targetGraphic;

	[SerializeField]
	JourneySlotsPlayButtonSwipeArea swipeArea;
	[SerializeField]
	CanvasGroup freeSpinsCanvas;
	[SerializeField]
	CanvasGroup basicCanvas;

	public int freeSpins;

	Coroutine checkButton;

	void Awake() {
		released = false;
		pressed = false;
		swipeArea.setOnDrag(onSwipeAreaDrag);
		// The plain image until the first fade picks one, so a press before that can tint it.
		targetGraphic = basicImage;
	}

	/// <summary>
	/// Resets the tint and press state so a reopened screen does not carry on spinning.
	/// </summary>
	void OnEnable() {
		basicImage.color = Color.white;
		freeSpinsImage.color = Color.white;
		pressed = false;
		released = false;
	}

	void onSwipeAreaDrag() {
		// A swipe is ignored while the button is held, so one gesture cannot start two spins.
		if(!pressed) {
			onClick();
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		pressed = true;
		released = false;
		if(checkButton != null) {
			StopCoroutine(checkButton);
		}
		checkButton = StartCoroutine(checkButtonPressed());
		onClick();
	}

	public void OnPointerUp(PointerEventData eventData) {
		released = true;
		// After a hold past 1 s the checker has ended, so the release ends the hold here.
		if(checkButton == null) {
			targetGraphic.color = Color.white;
			pressed = false;
		}
	}

	public void setListener(System.Action call) {
		onClick = call;
	}

	public void setFreeSpins(int freeSpins) {
		freeSpinsText.text = freeSpins.ToString();
		StartCoroutine(setTargetSprite(freeSpins > 0));
	}

	IEnumerator<object> setTargetSprite(bool freeSpinsAvailable) {
		Color currentColor = Color.white;
		if(targetGraphic != null) {
			currentColor = targetGraphic.color;
		}
		// Both images take the current tint so that a pressed shade carries over. targetGraphic is
		// switched only after the 0.3 s fade ends.
		freeSpinsImage.color = currentColor;
		basicImage.color = currentColor;

		float basicATarget = freeSpinsAvailable ? 0.0f : 1.0f;
		float freeSpinsATarget = freeSpinsAvailable ? 1.0f : 0.0f;

		float basicA = basicCanvas.alpha;
		float freeSpinsA = freeSpinsCanvas.alpha;

		float animTime = 0.3f;

		while(basicA != basicATarget || freeSpinsA != freeSpinsATarget) {
			basicA = Mathf.MoveTowards(basicA, basicATarget, Time.deltaTime / animTime);
			freeSpinsA = Mathf.MoveTowards(freeSpinsA, freeSpinsATarget, Time.deltaTime / animTime);

			basicCanvas.alpha = basicA;
			freeSpinsCanvas.alpha = freeSpinsA;
			yield return null;
		}

		targetGraphic = freeSpinsAvailable ? freeSpinsImage : basicImage;
	}

	/// <summary>
	/// A release within 1 s restores the tint and clears pressed. A hold past 1 s leaves the darker
	/// tint to show that spins will continue.
	/// </summary>
	IEnumerator<object> checkButtonPressed() {
		targetGraphic.color = new Color(0.8f, 0.8f, 0.8f, 1f);
		float time = 0f;
		while(time < 1f) {
			yield return null;
			time += Time.deltaTime;
			if(released) {
				targetGraphic.color = Color.white;
				pressed = false;
			}
		}
		if(pressed) {
			targetGraphic.color = new Color(0.6f, 0.6f, 0.6f, 1f);
		}
		checkButton = null;
	}
}
