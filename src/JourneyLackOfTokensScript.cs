using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window shown when the balance does not cover the bet: the token packs on offer.
/// </summary>
public class JourneyLackOfTokensScript : MonoBehaviour {
	[SerializeField]
	List<Text> items;
	[SerializeField]
	Button closeButton;

	void Awake() {
		closeButton.onClick.AddListener(delegate { gameObject.SetActive(false); });
	}

	public void ShowLackOfTokensWnd(List<JourneyProductView> products) {
		gameObject.SetActive(true);
		for(int i=0; i<items.Count; i++) {
			items[i].gameObject.SetActive(i < products.Count);
			if(i < products.Count) {
				items[i].text = TextFormater.MakeStringWithGaps(products[i].count, ",", 3) + " — " + products[i].price;
			}
		}
	}
}
