using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The vault: its fill, and a lock shown while the bet is below the vault's minimum bet.
/// </summary>
public class JourneyVaultQuest : MonoBehaviour {
	[SerializeField]
	Image fill;
	[SerializeField]
	Text progressText;
	[SerializeField]
	GameObject locker;
	[SerializeField]
	Animation fillAnim;

	public void setAnimState(JourneyVaultQuestView data, int bet) {
		locker.SetActive(bet < data.minBet);
	}

	/// <summary>
	/// Shows the fill. A full vault plays its fill animation, then runs onFilled, and returns true.
	/// </summary>
	public bool SetItems(JourneyVaultQuestView data, System.Action onFilled) {
		fill.fillAmount = Mathf.Clamp01((float)data.currentProgress / data.maxProgress);
		progressText.text = TextFormater.MakeStringWithGaps(data.currentProgress, ",", 3) + " / " + TextFormater.MakeStringWithGaps(data.maxProgress, ",", 3);
		if(data.currentProgress < data.maxProgress) {
			return false;
		}
		StartCoroutine(Filling(onFilled));
		return true;
	}

	IEnumerator<object> Filling(System.Action onFilled) {
		fillAnim.Play();
		while(fillAnim.isPlaying) {
			yield return null;
		}
		onFilled();
	}
}
