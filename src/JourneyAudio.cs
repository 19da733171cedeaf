/*
 * Holds the journey slots' clips and shares the component that last ran Awake through the static
 * Instance.
 */
using UnityEngine;

/// <summary>
/// The journey slots' sounds, played through AudioScript.
/// </summary>
public class JourneyAudio : MonoBehaviour {
	public AudioClip JourneySlotWin;
	public AudioClip JourneyBigWin;
	public AudioClip JourneyFreeSpin;
	public AudioClip JourneyFireworks;
	public AudioClip JourneyVault;

	public static JourneyAudio Instance {
		get;
		private set;
	}

	void Awake() {
		Instance = this;
	}

	void OnDestroy() {
		// Leaves a newer instance's registration in place.
		if(Instance == this) {
			Instance = null;
		}
	}
}
