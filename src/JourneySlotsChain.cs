/*
 * Shows a chain sprite picked from chains by Count, with index 0 hidden. AnimateSprite crossfades
 * from the current image to the sprite for the new Count over 0.5 s, then SetSpriteInstant makes
 * it the current image. SetCount must come first, and Count must be a valid index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class JourneySlotsChain : MonoBehaviour {
	[SerializeField]
	List<Sprite> chains;
	[SerializeField]
	Image currentImage;
	[SerializeField]
	Image nextImage;
	int Count;

	public void SetPosition(Vector3 Position){
		(transform as RectTransform).anchoredPosition = Position;
	}

	public void SetCount(int Count){
		this.Count = Count;
	}

	public void AnimateSprite(){
		// nextImage hides for a count of 0; currentImage hides if it has no sprite yet.
		nextImage.sprite = chains[Count];
		nextImage.enabled = Count > 0;
		currentImage.enabled = currentImage.sprite != null;

		StartCoroutine(SetSpriteAnim());
	}

	public void SetSpriteInstant(){
		currentImage.sprite = chains[Count];
		nextImage.sprite = null;
		nextImage.enabled = false;
		currentImage.enabled = Count > 0;
		currentImage.color = Color.white;
	}

	System.Collections.IEnumerator SetSpriteAnim()
	{
		float animTime = 0.5f;
		float nextTarget = 1.0f;
		float currTarget = 0.0f;

		float nextA = 0.0f;
		float currA = 1.0f;

		nextImage.color = new Color(1, 1, 1, nextA);
		currentImage.color = new Color(1, 1, 1, currA);

		while(nextA != nextTarget || currA != currTarget)
		{
			// Both alphas move by 1 / 0.5 per second, so they reach their targets together after
			// 0.5 s.
			nextA = Mathf.MoveTowards(nextA, nextTarget, Time.deltaTime / animTime);
			currA = Mathf.MoveTowards(currA, currTarget, Time.deltaTime / animTime);

			nextImage.color = new Color(1, 1, 1, nextA);
			currentImage.color = new Color(1, 1, 1, currA);
			yield return null;
		}
		// currentImage takes the sprite faded in, so the next fade starts from what is shown.
		SetSpriteInstant();
	}
}
