/*
 * Runs the slot mini-game screen around the static currentView, which SlotsProgress, SlotsReel and
 * SlotsTimer also read. It fills counters, lockers and reels from each SlotMiniGameView that
 * arrives. A spin is a chain of events. Spin spends a spin and asks the progress bar to animate.
 * The bar's SLOT_PROGRESS_SET triggers StartSpinning, which starts every reel and requests the
 * spin from MiniGamesBuffer. The SPIN_SLOT reply starts RewardSender, which hands each reel its
 * winning sector, collects stops through WheelStopped, then blurs neighbours, plays symbols and
 * shows the reward. The spinning flag holds incoming views back until that sequence ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Stories;
using UnityEngine;
using UnityEngine.UI;

public class SlotsController : MonoBehaviour
{
    /// <summary>
    /// SlotsReel.SetAward adds the symbol clip under this name, and RewardSender plays it by the
    /// same name.
    /// </summary>
    public const string SymbolAnimName = "SymbolAnim";
    public const string SlotOpenAnimName = "SlotOpenAnim";
    public const string SlotCloseAnimName = "SlotCloseAnim";
    /// <summary>
    /// Rows shown per reel; SlotsSectorsManager.CalculatePositions adds one hidden slot above and
    /// one below, so each reel has 5 positions.
    /// </summary>
    public const int VisiblePositions = 3;

    /// <summary>
    /// Shared across the slot scripts; null before the first view arrives, after ClosePopup and
    /// after a disconnect.
    /// </summary>
    public static SlotMiniGameView currentView;

    [SerializeField]
    private Button upgradeButton;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button playButton;
    [SerializeField]
    private Button buyExtraSpinsButton;

    [SerializeField]
    private Image playButtonLocker;

    [SerializeField]
    private Text availableText;
    [SerializeField]
    private Text SpinReward;
    [SerializeField]
    private Text UpgradePointsText;
    [SerializeField]
    private Text ExtraSpinsPriceText;

    [SerializeField]
    private GameObject wheelsLocker;
    [SerializeField]
    private Animation wheelsLockerAnim;
    [SerializeField]
    private Animation awardTextAnim;

    [SerializeField]
    private SlotItemsInfoScript slotItemsInfoScript;

	long reward;
	/// <summary>
	/// One entry per reel that reported a stop, in stop order, with null for a locked reel. It is
	/// null whenever no spin is in progress.
	/// </summary>
	List<Animation> animations;
	/// <summary>
	/// The pair of sectors on either side of each stopped reel's award sector, in the same stop
	/// order as animations.
	/// </summary>
	List<SlotsSector[]> neighbours;
    /// <summary>
    /// True from Spin until the end of RewardSender; UpdateData waits on it so a new view cannot
    /// redraw the reels mid-spin.
    /// </summary>
    bool spinning;

    /// <summary>
    /// Kept so OnConnectDead can stop the reward sequence part way.
    /// </summary>
    Coroutine rewardSender;

    public void ClosePopup()
    {
        AudioScript.Instance.Stop();
        // Cleared before leaving so the static does not carry this session's view into the lobby.
        currentView = null;
		SCENE.LOBBY.Load();
    }

    private void OnBackButtonPressed()
    {
        ClosePopup();
    }

    public void InitItems(SlotMiniGameView view)
    {
        StartCoroutine(UpdateData(view));
    }

    IEnumerator UpdateData(SlotMiniGameView view)
    {
		// Sent before the spin wait, so the timer updates even while a spin finishes.
		Messenger<long>.Broadcast(SLOT_EVENT.SET_SLOTS_TIMER, view.timer);
        while (spinning)
        {
            yield return null;
        }
		// With a previous view, the locker animates only when spins go from 0 to some, for example
		// 0 to 3. With no previous view (first load or after a disconnect), it animates only if
		// the new view's timer is 0 or below.
		bool playAnim = false;
        if (currentView != null)
        {
			if (currentView.spinCount == 0 && view.spinCount > 0) {
				playAnim = true;
				Messenger.Broadcast (SLOT_EVENT.SLOT_REFRESH_SECTORS);
				if (currentView.timer > 0) {
					AudioScript.Instance.Play (SlotsAudio.Instance.SlotsBuySpins);
				}
			}
		} else if (view.timer <= 0) {
			playAnim = true;
		}
		// Replaced before the broadcasts below, because their listeners read currentView rather
		// than the argument.
		currentView = view;
		Messenger.Broadcast(SLOT_EVENT.SET_SLOT_PROGRESS_GOAL);	
        Messenger<float>.Broadcast(SLOT_EVENT.SET_SLOT_PROGRESS, view.currentProgress);

        for (int i = 0; i < view.reels.Count; i++)
        {
            // Reel i listens on this event name with its own reelId appended, so view.reels[i]
            // reaches the reel whose reelId is i.
            Messenger<SlotReelView>.Broadcast(EnumExtensions.GetEvent(SLOT_EVENT.FILL_SLOT_REEL_) + i, view.reels[i]);
        }
		availableText.text = currentView.spinCount.ToString();
		bool available = currentView.spinCount > 0;
		playButtonLocker.enabled = !available;
		playButton.interactable = available;
		// With an animation, the locker stays active so the open or close clip can play; otherwise
		// it is simply shown when no spins are left.
		if (playAnim) {
			wheelsLocker.SetActive (true);
			wheelsLockerAnim.Play (available ? SlotOpenAnimName : SlotCloseAnimName);
		} else {
			wheelsLocker.SetActive (!available);
		}
        SetUpgradePoints();

		// The price and the ambient loop wait until the locker clip has finished.
		if (playAnim) {
	        while (wheelsLockerAnim.isPlaying) {
	            yield return null;
	        }
		}
		SetExtraSpinsPrice ();
		AudioScript.Instance.PlayLoop(SlotsAudio.Instance.SlotsBackgroundAmb);
    }

    void ShowUpgradeWnd()
    {
        AudioScript.Instance.Play(AudioScript.Instance.ButtonClick);
        MiniGamesBuffer.GetSlotItemsInfo();
    }

    void InitButtons()
    {
		// Each button is cleared before a listener is added, so calling InitButtons again does not
		// stack duplicate handlers.
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(() =>
			{
				ClosePopup();
			});

		upgradeButton.onClick.RemoveAllListeners();
		upgradeButton.onClick.AddListener(() =>
			{
				ShowUpgradeWnd();
			});

		playButton.onClick.RemoveAllListeners();
		playButton.onClick.AddListener(() =>
			{
				Spin();
			});

		buyExtraSpinsButton.onClick.RemoveAllListeners();
		buyExtraSpinsButton.onClick.AddListener(() =>
			{
				BuySpins();
			});
    }

    public void StartReceiveSlotAwards(SlotRewardView view)
    {
        rewardSender = StartCoroutine(RewardSender(view));
    }

    void Awake()
    {
		// Every listener is registered with this gameObject as owner.
		Messenger<SlotMiniGameView>.AddListener(MINI_GAMES_COMMAND.SLOT_MINI_GAME, InitItems, gameObject);
		Messenger<Animation, SlotsSector[]>.AddListener(SLOT_EVENT.REEL_STOPPED_SPINNING, WheelStopped, gameObject);
		Messenger<SlotRewardView>.AddListener(MINI_GAMES_COMMAND.SPIN_SLOT, StartReceiveSlotAwards, gameObject);
		Messenger.AddListener(SLOT_EVENT.SLOT_PROGRESS_SET, StartSpinning, gameObject);
		Messenger.AddListener(SLOT_EVENT.SET_SLOTS_CURRENT_UPGRADE_POINTS, SetUpgradePoints, gameObject);
		Messenger.AddListener(POPUP_EVENT.ON_BACK_BUTTON_PRESSED, OnBackButtonPressed, gameObject);
		Messenger.AddListener(TUTORIAL_EVENT.TUTORIAL_DONE, OnTutorialDone, gameObject);
		Messenger.AddListener(CONNECTION_EVENT.CONNECTION_CLOSED, OnConnectDead, gameObject);
		Messenger.AddListener(USER_COMMAND.LOGIN_SUCCESS, OnLoginSuccess, gameObject);

        InitButtons();
		// Reset before the first request so the count of loading sector sprites starts from zero
		// for this scene.
		SlotsReel.loadingSectors = 0;
		MiniGamesBuffer.GetSlotMiniGame();
    }

	private void OnLoginSuccess()
	{
		MiniGamesBuffer.GetSlotMiniGame();
	}

	/// <summary>
	/// Abandons the current spin. Clicks are unblocked, per-spin state is cleared, and currentView
	/// is nulled so the next view is handled as a first view; play is off until that view.
	/// </summary>
	private void OnConnectDead()
	{
		if (rewardSender != null) {
			StopCoroutine(rewardSender);
		}
		Messenger<bool>.Broadcast(POPUP_EVENT.BLOCK_CLICKS, false);
		rewardSender = null;
		neighbours = null;
		animations = null;
		spinning = false;
		currentView = null;
		// Spin needs a view, so play waits for the next one.
		playButton.interactable = false;
		SpinReward.text = string.Empty;
	}

	private void OnTutorialDone()
	{
		// Runs once, since it unregisters itself right after blocking clicks.
		Messenger<bool>.Broadcast(POPUP_EVENT.BLOCK_CLICKS, true);
		Messenger.RemoveListener(TUTORIAL_EVENT.TUTORIAL_DONE, OnTutorialDone);
	}

    void SetUpgradePoints()
    {
		// Needs currentView set; runs from UpdateData and when SlotsProgress adds the goal reward.
		UpgradePointsText.text = currentView.upgradePoints.ToString();
    }

	void SetExtraSpinsPrice()
	{
		ExtraSpinsPriceText.text = currentView.paidSpinPrice.ToString();
	}

	public void BuySpins()
	{
		MiniGamesBuffer.BuySlotSpins ();
	}

    public void Spin()
    {
        // Does nothing without spins. The spin is deducted locally here, and the reels only start
        // once the progress bar broadcasts SLOT_PROGRESS_SET.
        if (currentView.spinCount > 0)
        {
			AudioScript.Instance.Stop();
            AudioScript.Instance.Play(SlotsAudio.Instance.SlotsSpinningAmb);
            spinning = true;
            currentView.spinCount--;
			// Target is current progress plus the per-spin delta, for example 4 + 3 = 7;
			// SlotsProgress caps it at maxProgress.
			Messenger<int>.Broadcast(SLOT_EVENT.ANIMATE_SLOT_PROGRESS, currentView.currentProgress + currentView.progressDelta);
			Messenger.Broadcast(SLOT_EVENT.SLOT_REFRESH_SECTORS);
            SpinReward.text = string.Empty;
            SpinReward.gameObject.SetActive(false);
			availableText.text = currentView.spinCount.ToString();
			wheelsLocker.SetActive(false);
            playButton.interactable = false;
        }
    }

    void StartSpinning()
    {
        // Fresh lists mark a spin in progress, so WheelStopped starts collecting.
        animations = new List<Animation>();
        neighbours = new List<SlotsSector[]>();
        
		AudioScript.Instance.Stop();
		AudioScript.Instance.Play(SlotsAudio.Instance.SlotsSpinStart);
        for (int i = 0; i < currentView.reels.Count; i++)
        {
            // Reel i gets i as its start delay, and its Spin waits i/2 seconds, so reels start
            // half a second apart.
            Messenger<float>.Broadcast(EnumExtensions.GetEvent(SLOT_EVENT.SLOT_REEL_START_SPINNING_) + i, i);
        }
        MiniGamesBuffer.SpinSlot();
    }

    /// <summary>
    /// Called once per reel as it stops. For a locked reel, anim is null and both neighbours are
    /// null. Reels stopping after a disconnect find no spin (lists null) and are ignored.
    /// </summary>
    void WheelStopped(Animation anim, SlotsSector[] localNeighbours)
    {
		if (animations == null) {
			return;
		}
		animations.Add(anim);
        neighbours.Add(localNeighbours);
		AudioScript.Instance.Play(SlotsAudio.Instance.SlotsSpinStop);
		AudioScript.Instance.PlayLoop(SlotsAudio.Instance.SlotsBackgroundAmb);
    }

    IEnumerator RewardSender(SlotRewardView view)
    {
		// The total is saved now but shown only after every stop and the blur.
		reward = view.totalReward;
		int[] Ids = view.winSectors.ToArray();
		// Reel i gets its winning sector id, then the loop waits until i + 1 reels have reported a
		// stop. A reel without an award keeps spinning, so reels stop one after another in index
		// order.
		for (int i = 0; i < Ids.Length; i++)
		{
			Messenger<int>.Broadcast(EnumExtensions.GetEvent(SLOT_EVENT.SLOT_AWARD_SENT_) + i, Ids[i]);
			while (animations.Count <= i)
            {
                yield return null;
            }
		}
		// Once all reels are in, each reel's neighbours blur in turn about 0.3 s apart; the null
		// neighbours sent by locked reels are skipped.
		for (int i = 0; i < neighbours.Count; i++)
        {
            float time = 0;
            while (time <= 0.3f)
            {
                time += Time.deltaTime;
                yield return null;
            }
            foreach (SlotsSector s in neighbours[i])
            {
                if (s != null)
                {
                    s.Blur();
                }
            }
        }
		AudioScript.Instance.Stop();
		AudioScript.Instance.Play(SlotsAudio.Instance.SlotsSectorReward);
		// Locked reels reported a null animation, so only available reels play the symbol clip.
		foreach (Animation anim in animations) {
			if (anim != null) {
				anim.Play(SymbolAnimName);
			}
		}

        SpinReward.gameObject.SetActive(true);
        awardTextAnim.Play();
		SpinReward.text = Utils.ShortenLargeNumber(reward.ToString(), Utils.SHORTEN_NUMBER_FORMAT.WITHOUT_FORMAT);

        while (awardTextAnim.isPlaying)
        {
            yield return null;
        }

        // Polls each frame until no symbol animation is still playing.
        bool playing = true;
        while (playing)
        {
            playing = false;
            foreach (Animation a in animations)
            {
				if (a != null && a.isPlaying)
                {
                    playing = true;
                }
            }
            if (playing)
            {
                yield return null;
            }
        }
		Messenger<PRIZE_TYPE>.Broadcast(BalanceIndicator.BALANCE_EVENT.SHOW_CHANGES, PRIZE_TYPE.DOLLARS);
        // Cleared here, which releases any UpdateData waiting for the spin to end.
        spinning = false;
		MiniGamesBuffer.SpinEnded ();
		Messenger<bool>.Broadcast (POPUP_EVENT.BLOCK_CLICKS, false);
        // Play is re-enabled only if spins remain; otherwise the locker closes and the routine
        // waits out its clip.
        if (currentView.spinCount > 0)
        {
            playButton.interactable = true;
        }
        else
        {
			AudioScript.Instance.Play(SlotsAudio.Instance.SlotsClose);
            wheelsLocker.SetActive(true);
            playButtonLocker.enabled = true;
            wheelsLockerAnim.Play(SlotCloseAnimName);
            while (wheelsLockerAnim.isPlaying)
            {
                yield return null;
            }
        }
		
        // Nulling the lists marks the spin as over, so late WheelStopped calls are ignored.
        animations = null;
        neighbours = null;
        rewardSender = null;
    }
}
