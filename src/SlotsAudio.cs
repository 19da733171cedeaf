/*
 * Holds the slot mini-game's clips and publishes the most recently awakened copy as Instance.
 * OnDestroy clears Instance only while it still points at this copy, so a newer copy's reference
 * survives.
 */
using UnityEngine;

/// <summary>
/// The slot mini-game's clips, played through AudioScript.
/// </summary>
public class SlotsAudio : MonoBehaviour
{
    public AudioClip SlotsBuySpins;
    public AudioClip SlotsSpinningAmb;
    public AudioClip SlotsSpinStart;
    public AudioClip SlotsSpinStop;
    public AudioClip SlotsBackgroundAmb;
    public AudioClip SlotsSectorReward;
    public AudioClip SlotsClose;
    public AudioClip SlotsProgressGoalReached;

    public static SlotsAudio Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
