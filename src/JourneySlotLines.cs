using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The win lines drawn over the reels, by index.
/// </summary>
public class JourneySlotLines : MonoBehaviour {
	[SerializeField]
	List<GameObject> lineObjects;

	/// <summary>
	/// Shows the given lines and hides the rest.
	/// </summary>
	public void showLines(List<int> lines) {
		for(int i=0; i<lineObjects.Count; i++) {
			lineObjects[i].SetActive(lines.Contains(i));
		}
	}
}
