/*
 * Reports a swipe when a press is released more than 400 units below where it began on screen,
 * calling the action set by setOnDrag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class JourneySlotsPlayButtonSwipeArea : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	System.Action onDrag;
	Vector2 startPoint;

	public void setOnDrag(System.Action onDrag) {
		this.onDrag = onDrag;
	}

	public void OnPointerUp(PointerEventData eventData) {
		if(startPoint.y - eventData.position.y > 400) {
			onDrag();
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		startPoint = eventData.position;
	}
}
