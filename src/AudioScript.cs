/*
 * Central sound player: one persistent object holds the clip library and a single AudioSource, and
 * every sound call here goes through that source. The first AudioScript to wake becomes Instance,
 * survives scene loads, and stops its source when a scene-loading event reports true. Callers
 * reach it through Instance and pass one of its clips to Play or PlayLoop.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioScript : MonoBehaviour {

    public AudioClip ButtonClick;
    public AudioClip DealCard;
    public AudioClip CardThrow;
    public AudioClip CardBrokeOff;
    public AudioClip CleanTable;
    public AudioClip PlayerReminder;
    public AudioClip PlayerWarning;
    public AudioClip Win;
    public AudioClip Lose;
    public AudioClip Sharper;
    public AudioClip AchieveAlterAdd;
    public AudioClip TournamentTakeChest;
    public AudioClip DailyBonusWin;
    public AudioClip CaseOpen;
    public AudioClip CaseProgressFull;
    public AudioClip CaseProgressPart;
    public AudioClip CaseReceiveItemFull;
    public AudioClip CaseReceiveItemPart;
    public AudioClip CaseResults;
    public AudioClip NextLevel;
    public AudioClip TakePrize;

    public static AudioScript Instance {
        get;
        private set;
    }

    [SerializeField]
    private AudioSource source;

    void Awake() {
        // Only the first instance registers. OnDestroy clears Instance only while it still points
        // at this object, so destroying a later copy leaves the live one in place.
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Messenger<bool>.AddListener(POPUP_EVENT.SCENE_LOADING, this.onSceneLoading, gameObject);
        }
    }

    void onSceneLoading(bool loading) {
        if (loading) {
            Stop();
        }
    }

    void OnDestroy() {
        if (Instance == this) {
            Instance = null;
        }
    }

    /// <summary>
    /// PlayOneShot layers the clip without replacing source.clip, so it leaves a loop started by
    /// PlayLoop assigned.
    /// </summary>
    public void Play(AudioClip sound) {
        source.PlayOneShot(sound);
    }

    public void PlayLoop(AudioClip sound) {
        source.clip = sound;
        SetLoopPlaying(true);
        source.Play();
    }

    public void SetLoopPlaying(bool value) {
        source.loop = value;
    }

    public void Stop() {
        source.Stop();
    }

    /// <summary>
    /// Muting silences output while playback keeps running.
    /// </summary>
    public void Mute(bool mute) {
        source.mute = mute;
    }
}
