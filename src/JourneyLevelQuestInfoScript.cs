using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level quest's info window: a picture and a description.
/// </summary>
public class JourneyLevelQuestInfoScript : MonoBehaviour {
	[SerializeField]
	ComponentSpriteScript image;
	[SerializeField]
	Text description;
	[SerializeField]
	Button closeButton;

	void Awake() {
		closeButton.onClick.AddListener(Close);
	}

	public void ShowQuestInfo(string url, string text) {
		gameObject.SetActive(true);
		SpritesManager.Instance.GetSprite(url, image);
		description.text = text;
	}

	public void Close() {
		gameObject.SetActive(false);
	}
}
