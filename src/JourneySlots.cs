/*
 * Drives a slot machine screen from server views. The get-slots and spin replies both arrive
 * through Messenger at SetItems, which restarts the UpdateData coroutine to apply reels, balance,
 * bets, vault quest and level-quest progress. Spin passes the bet to JourneyBuffer.SlotsSpin and
 * starts ReelsSpinning. ReelsSpinning keeps the reels turning until a later reply has stored
 * spinReward, then stops them in order and plays the win. The two coroutine handles, vaultAnim and
 * view act as shared gates: Spin refuses while either handle is set or no view is held, and
 * UpdateData holds its final steps until the spin and the vault animation end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JourneySlots : MonoBehaviour {

	[SerializeField]
	Text WinText;
	[SerializeField]
	Animator winTextAnim;

	[SerializeField]
	List<JourneySlotsReel> reels;

	[SerializeField]
	JourneyVaultQuest vaultQuest;

	[SerializeField]
	JourneySlotsBet Bet;

	[SerializeField]
	JourneySlotLines lines;

	[SerializeField]
	Animator anim;
	[SerializeField]
	CanvasGroup canvas;

	[SerializeField]
	Button CloseButton;
	[SerializeField]
	Button PayTableButton;
	[SerializeField]
	Button QuestInfoButton;

	[SerializeField]
	Text BalanceText;
	[SerializeField]
	Text LevelQuestTimerText;

	[SerializeField]
	JourneySlotsPlayButton playButton;
	[SerializeField]
	JourneyLevelQuestInfoScript levelQuestInfo;
	[SerializeField]
	JourneyLackOfTokensScript lackOfCoins;
	[SerializeField]
	JourneyPayTableScript payTableInfo;

	[SerializeField]
	Slider levelProgress;

	JourneySlotsView view;
	/// <summary>
	/// Non-null from Spin until FinishSpinning brings animationsCount to zero; it blocks Spin and
	/// holds back UpdateData and the quest timer's refresh.
	/// </summary>
	Coroutine spinningCorountine;
	/// <summary>
	/// Non-null while UpdateData applies a view; cleared in UpdateData only on the path that leaves
	/// the slots open without a vault animation, and on closing.
	/// </summary>
	Coroutine updateCorountine;
	JourneySpinRewardView spinReward;

	[SerializeField]
	Button VaultButton;

	AudioBundle slotSpinClip;
	/// <summary>
	/// True while the vault animation runs; OnVaultAnim clears it, and UpdateData waits on it
	/// before applying the next view.
	/// </summary>
	bool vaultAnim = false;

	/// <summary>
	/// Number of FinishSpinning calls still needed before the spin counts as over; set up at the
	/// end of ReelsSpinning.
	/// </summary>
	int animationsCount;

	/// <summary>
	/// Local balance, lowered at spin start and then replaced by the view's value in UpdateData.
	/// </summary>
	int balance;
	Timer levelQuestTimer;
	Coroutine levelQuestTimerCoroutine;

	void Awake() {
		// Passes gameObject with each listener; the get-slots and spin replies share one handler,
		// SetItems.
		Messenger.AddListener(CONNECTION_EVENT.CONNECTION_CLOSED, OnDisconnect, gameObject);
		Messenger<JourneySlotsView>.AddListener(JOURNEY_COMMAND.JOURNEY_GET_SLOTS, SetItems, gameObject);
		Messenger<JourneySlotsView>.AddListener(JOURNEY_COMMAND.JOURNEY_SLOTS_SPIN, SetItems, gameObject);
		// Back presses are ignored while the screen is inactive in the hierarchy.
		Messenger.AddListener(POPUP_EVENT.ON_BACK_BUTTON_PRESSED, delegate { if(gameObject.activeInHierarchy) onBackButton(); }, gameObject);

		// Clears runtime listeners so each button has only the handler added here.
		CloseButton.onClick.RemoveAllListeners();
		CloseButton.onClick.AddListener(Close);

		playButton.setListener(Spin);

		PayTableButton.onClick.RemoveAllListeners();
		PayTableButton.onClick.AddListener(showPayTable);

		QuestInfoButton.onClick.RemoveAllListeners();
		QuestInfoButton.onClick.AddListener(showLevelQuestInfo);

		VaultButton.onClick.RemoveAllListeners();
		VaultButton.onClick.AddListener(delegate {
			Messenger<bool>.Broadcast(JOURNEY_EVENT.JOURNEY_JACKPOT_INFO, true);
		});
	}

	void OnDisconnect()
	{
		Close();
	}

	/// <summary>
	/// A newer view replaces any update still in progress; for an inactive journey the screen is
	/// closed if open, otherwise the view is dropped.
	/// </summary>
	public void SetItems(JourneySlotsView view) {
		if(updateCorountine != null){
			StopCoroutine(updateCorountine);
		}
		if(view.journeyIsActive)
		{
			gameObject.SetActive(true);
			updateCorountine = StartCoroutine(UpdateData(view));
		}
		else
		{
			if(gameObject.activeSelf)
			{
				Close();
			}
		}
	}

	IEnumerator<object> UpdateData(JourneySlotsView view){
		// StartCoroutine runs this up to its first yield before SetItems stores updateCorountine,
		// so a pass with nothing to wait for would leave it set and block Spin for good.
		yield return null;
		// Reels whose sprites are still loading are noted here and polled again after the spin
		// ends.
		bool loading = false;
		for(int i=0; i<view.reels.Count; i++){
			reels[i].SetItems(view.reels[i]);
			if(!reels[i].SpritesLoaded()){
				loading = true;
			}
		}
		// Stored before the wait so a ReelsSpinning already running can pick up the reward and
		// stop the reels.
		spinReward = view.spinReward;
		SetLevelQuestTimer(view.levelQuestTimeLeft);
		if(spinReward == null)
			WinText.text = string.Empty;

		// The steps below wait until the current spin and vault animation finish, so balance and
		// bets do not change mid-spin.
		while(spinningCorountine != null || vaultAnim) {yield return null;}
		bool freeSpinsAvailable = view.freeSpins > 0;
		vaultQuest.setAnimState(view.vaultQuest, view.currentBet);
		while(loading) {
			loading = false;
			for(int i=0; i<view.reels.Count; i++){
				if(!reels[i].SpritesLoaded()){
					loading = true;
				}
			}
			yield return null;
		}
		anim.enabled = true;

		for(int i=0; i<view.reels.Count; i++){
			reels[i].UpdateChains();
		}

		// Overwrites the balance that ReelsSpinning lowered locally.
		SetBalance(view.balance);

		Bet.setItems(view.availableBets, view.currentBet);
		playButton.setFreeSpins(view.freeSpins);

		// With free spins the bet cannot change; UpdateUI, which would enable the buttons again,
		// runs further down only when free spins are zero.
		if(freeSpinsAvailable) {
			Bet.disableButtons();
		}

		// Set before a still held play button can start the next spin below.
		slotSpinClip = new AudioBundle(view.spinAudioUrl);

		// SetItems on the vault quest reports whether a vault animation starts; if it does, the
		// view is kept and the level-quest steps below are skipped for this view.
		vaultAnim = vaultQuest.SetItems(view.vaultQuest, delegate {
			anim.SetTrigger("Vault");
		});
		if(vaultAnim) {
			vaultAnim = true;
			JourneyBuffer.ResetVaultQuest();
			this.view = view;
		} else {
			float targetProgress = view.levelQuestCurrentProgress;

			levelProgress.maxValue = view.levelQuestMaxProgress;

			if(view.levelQuestTimeLeft <= 0) {
				// With no time left the label shows progress as a percent: 30 of 120 gives 0.25,
				// formatted as "25.00 %".
				LevelQuestTimerText.text = ((float)view.levelQuestCurrentProgress / view.levelQuestMaxProgress).ToString("##0.00 %");
			}
			float animTime = 0.55f;

			// The first view after opening snaps the slider; later views animate it at a constant
			// speed that covers the whole gap in 0.55 s, e.g. from 20 to 50 at about 54.5 units
			// per second.
			if(this.view == null) {
				levelProgress.value = targetProgress;
			} else {
				float currProgress = levelProgress.value;
				float progressDiff = Mathf.Abs(currProgress - targetProgress);

				while(currProgress != targetProgress) {
					currProgress = Mathf.MoveTowards(currProgress, targetProgress, progressDiff * Time.deltaTime / animTime);
					levelProgress.value = currProgress;
					yield return null;
				}
			}

			this.view = view;
			if(view.showQuestInfoOnEnter){
				// Waits until the canvas is fully shown before opening the quest info.
				while(canvas.alpha != 1) {
					yield return null;
				}
				showLevelQuestInfo();
			}
			// A pending level reward closes the slots with fireworks (see Close) instead of
			// allowing more play.
			if(view.levelReward != null) {
				Close();
			} else {
				// Cleared before the check so Spin's guard passes; a play button still held starts
				// the next spin at once.
				updateCorountine = null;
				if(playButton.pressed) {
					Spin();
				} else {
					if(view.freeSpins <= 0) {
						Bet.UpdateUI();
					}
				}
			}
		}
		yield break;
	}

	public void OnVaultAnim(){
		vaultAnim = false;
	}
	public void Spin(){
		// Refuses while a spin or update runs, while no view is loaded, or while a level reward is
		// pending; the bet must fit the local balance unless free spins remain.
		if(view != null && spinningCorountine == null && updateCorountine == null && view.levelReward == null){
			if(Bet.curr <= balance || view.freeSpins > 0) {
				spinningCorountine = StartCoroutine(ReelsSpinning());
				JourneyBuffer.SlotsSpin(Bet.curr);
				slotSpinClip.PlayLoop ();
			} else {
				showLackOfCoinsWnd();
			}
		}
	}
	IEnumerator<object> ReelsSpinning(){
		Bet.disableButtons();
		// The bet is taken from the shown balance at once; free spins cost nothing.
		if(view.freeSpins <= 0)
			SetBalance(balance - Bet.curr);
		WinText.text = string.Empty;
		for(int i=0; i<reels.Count; i++){
			// Reel i gets i / 3f, so for three reels 0, 0.33 and 0.67.
			reels[i].StartSpinning(i / 3f);
		}

		int currentReel = 0;

		float time = 0f;
		bool spinning = true;

		// Runs until no reel reports spinning, or until closing clears the view.
		while(spinning) {
			spinning = false;

			if(view == null){
				break;
			}

			// Once spinTime has passed and a reward has arrived, each reel gets its win sector
			// only after the previous reel has stopped, so reels stop in list order; winSectorIds
			// needs one entry per reel.
			if(spinReward != null && currentReel < reels.Count && time >= view.spinTime) {
				bool setReward = false;
				if(currentReel == 0) {
					setReward = true;
				} else if(!reels[currentReel - 1].spinning) {
					setReward = true;
				}
				if(setReward) {
					reels[currentReel].SetReward(spinReward.winSectorIds[currentReel]);
					currentReel++;
				}
			}

			for(int i=0; i<reels.Count; i++){
				if(reels[i].spinning){
					spinning = true;
				}
			}
			time += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		animationsCount = 0;

		List<Animation> anims = new List<Animation>();

		if(spinReward != null){
			SetWinText(spinReward.winPrize);
			lines.showLines(spinReward.lines);
			// Big wins and free spins skip sector highlighting and use animator triggers instead.
			bool extraAnim = (spinReward.bigWin || spinReward.freeSpins);
			if(!extraAnim && spinReward.winSectors.Count > 0) {

				// Reel i owns sector ids 3i to 3i+2, mapped to 1 to 3 for that reel, so id 4
				// becomes sector 2 on reel 1.
				for(int i=0; i<reels.Count; i++) {
					List<int> sectorIds = new List<int>();
					foreach(int sectorId in spinReward.winSectors) {
						if(sectorId >= 3 * i && sectorId < 3 * (i+1)) {
							sectorIds.Add(sectorId + 1 - i * 3);
						}
					}
					anims.AddRange(reels[i].OnStopSpinning(sectorIds));
				}

				AudioScript.Instance.Stop();
				AudioScript.Instance.Play(JourneyAudio.Instance.JourneySlotWin);
				bool wait = true;
				// Waits until every highlight animation returned by the reels has stopped.
				while(wait){
					wait = false;
					foreach(Animation anim in anims) {
						if(anim.isPlaying) {
							wait = true;
						}
					}

					yield return null;
				}
			} else if(!extraAnim) {
				// A reward with no win sectors just holds the result for 2.5 s.
				yield return new WaitForSeconds(2.5f);
				AudioScript.Instance.Stop();
			} else {
				AudioScript.Instance.Stop();
			}

			// Each trigger adds one more FinishSpinning call needed; with both big win and free
			// spins the count reaches 3, leaving two calls after the one below.
			if(spinReward.bigWin){
				anim.SetTrigger("BigWin");
				animationsCount++;
			}
			if(spinReward.freeSpins){
				anim.SetTrigger("FreeSpins");
				animationsCount++;
			}
			animationsCount++;
		}

		// With no reward the count goes from 0 to -1, so the spin ends here.
		FinishSpinning();

		yield break;
	}

	void BigWinSound(){
		AudioScript.Instance.Play(JourneyAudio.Instance.JourneyBigWin);
	}
	void FreeSpinSound(){
		AudioScript.Instance.Play(JourneyAudio.Instance.JourneyFreeSpin);
	}
	void FireworksSound(){
		AudioScript.Instance.Play(JourneyAudio.Instance.JourneyFireworks);
	}
	void VaultAnimSound(){
		AudioScript.Instance.Play(JourneyAudio.Instance.JourneyVault);
	}



	/// <summary>
	/// Ends the spin only when the count reaches zero or below, clearing spinReward and the handle
	/// that blocks Spin.
	/// </summary>
	public void FinishSpinning(){
		animationsCount--;
		if(animationsCount <= 0){
			spinReward = null;
			spinningCorountine = null;
		}
	}

	/// <summary>
	/// Passes the held level reward (or null) on and resets the coroutine handles and the view, so
	/// the next SetItems starts as a fresh opening.
	/// </summary>
	public void OnSlotsClosing(){
		if(view != null) {
			Messenger<JourneyLevelRewardView>.Broadcast(JOURNEY_EVENT.JOURNEY_SLOTS_CLOSING, view.levelReward);
		} else {
			Messenger<JourneyLevelRewardView>.Broadcast(JOURNEY_EVENT.JOURNEY_SLOTS_CLOSING, null);
		}
		if(levelQuestTimerCoroutine != null) {
			StopCoroutine(levelQuestTimerCoroutine);
		}
		playButton.pressed = false;
		spinningCorountine = null;
		updateCorountine = null;
		levelQuestTimerCoroutine = null;
		levelQuestTimer = null;
		view = null;
	}

	public void OnSlotsClosed(){
		view = null;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A pending level reward plays the fireworks close and keeps the view for OnSlotsClosing to
	/// pass on; otherwise the view is dropped, the plain close plays and the journey is requested
	/// again.
	/// </summary>
	public void Close(){
		Messenger<bool>.Broadcast(JOURNEY_EVENT.JOURNEY_JACKPOT_INFO, false);

		if(payTableInfo.gameObject.activeSelf) {
			payTableInfo.Close();
		}
		if(levelQuestInfo.gameObject.activeSelf) {
			levelQuestInfo.Close();
		}
		if(view != null && view.levelReward != null)
			anim.SetTrigger("CloseSlotsFireworks");
		else {
			view = null;
			anim.SetTrigger("CloseSlots");
			JourneyBuffer.GetJourney();
		}
	}

	public void SetBalance(int value){
		balance = value;
		BalanceText.text = TextFormater.MakeStringWithGaps(balance, ",", 3);
	}
	public void SetWinText(int Value){
		// The show animation plays only for a positive prize; zero is still written.
		if(Value > 0){
			winTextAnim.SetTrigger("Show");
		}
		WinText.text = TextFormater.MakeStringWithGaps(Value, ",", 3);
	}

	void showPayTable()
	{
		payTableInfo.ShowPayTable(view.payTable);
	}

	void showLevelQuestInfo()
	{
		levelQuestInfo.ShowQuestInfo(view.levelQuestDescriptionImageUrl, view.levelQuestDescription);
	}

	void showLackOfCoinsWnd()
	{
		lackOfCoins.ShowLackOfTokensWnd(view.products);
	}

	/// <summary>
	/// A time left of zero or less starts no countdown and leaves a running one untouched.
	/// </summary>
	void SetLevelQuestTimer(long timeLeft) {
		if(timeLeft > 0) {
			if(levelQuestTimerCoroutine != null) {
				StopCoroutine(levelQuestTimerCoroutine);
			}
			levelQuestTimer = new Timer(timeLeft);
			levelQuestTimerCoroutine = StartCoroutine(LevelQuestTimerIEnum());
		}
	}

	/// <summary>
	/// Refreshes the label once a second while the timer runs, then waits until no update or spin
	/// is in progress before asking for fresh slots data.
	/// </summary>
	IEnumerator<object> LevelQuestTimerIEnum() {
		while(levelQuestTimer != null && levelQuestTimer.OnUpdate()) {
			LevelQuestTimerText.text = levelQuestTimer.timerText;
			yield return new WaitForSeconds(1);
		}
		while(updateCorountine != null || spinningCorountine != null) {
			yield return null;
		}
		JourneyBuffer.GetSlots();
		levelQuestTimer = null;
		levelQuestTimerCoroutine = null;
	}

	/// <summary>
	/// Back closes the pay table first, then the quest info, and closes the slots only when neither
	/// is open.
	/// </summary>
	public void onBackButton() 
	{
		if(payTableInfo.gameObject.activeSelf)
		{
			payTableInfo.Close();
		}
		else if(levelQuestInfo.gameObject.activeSelf)
		{
			levelQuestInfo.Close();
		}
		else
		{
			Close();
		}
	}
}
