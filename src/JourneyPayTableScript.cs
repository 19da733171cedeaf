using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pay table window: a row per symbol with what it pays; rows beyond the table are hidden.
/// </summary>
public class JourneyPayTableScript : MonoBehaviour {
	[SerializeField]
	List<ComponentSpriteScript> symbols;
	[SerializeField]
	List<Text> prizes;
	[SerializeField]
	Button closeButton;

	void Awake() {
		closeButton.onClick.AddListener(Close);
	}

	public void ShowPayTable(List<JourneyPayTableItemView> payTable) {
		gameObject.SetActive(true);
		for(int i=0; i<symbols.Count; i++) {
			symbols[i].gameObject.SetActive(i < payTable.Count);
			if(i < payTable.Count) {
				SpritesManager.Instance.GetSprite(payTable[i].url, symbols[i]);
				prizes[i].text = TextFormater.MakeStringWithGaps(payTable[i].prize, ",", 3);
			}
		}
	}

	public void Close() {
		gameObject.SetActive(false);
	}
}
