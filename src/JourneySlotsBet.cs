/*
 * Holds the list of allowed bets and the chosen one, steps to a neighbour in that list and
 * broadcasts each change. setItems must run before the step methods, as they index bets. Holding a
 * bet button repeats the step through the checkButtonPressed coroutine, and setItems stops any
 * such repeat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class JourneySlotsBet : MonoBehaviour {
	public int curr;
	List<int> bets;
	[SerializeField]
	Text betText;
	[SerializeField]
	JourneyBetButton HigherBetButton;
	[SerializeField]
	JourneyBetButton LowerBetButton;
	Coroutine buttonChecker;

	public void setItems(List<int> bets, int curr) {
		this.bets = bets;
		this.curr = curr;
		initButtons();
		UpdateUI();
		if(buttonChecker != null) {
			StopCoroutine(buttonChecker);
		}
		buttonChecker = null;
	}
	
	private void initButtons()
	{
		HigherBetButton.SetListener(HigherBet);
		LowerBetButton.SetListener(LowerBet);
	}

	public void HigherBet(){
		// If curr is not in the list, IndexOf gives -1 and this moves to bets[0].
		int index = bets.IndexOf(curr);
		if(index < bets.Count - 1){
			curr = bets[index + 1];
		}
		UpdateUI();	
		checkButton(HigherBetButton);
		Messenger<int>.Broadcast(JOURNEY_EVENT.JOURNEY_SLOTS_BET_CHANGED, curr);
	}

	public void UpdateUI() {
		betText.text = TextFormater.MakeStringWithGaps(curr, ",",3);
		// A value missing from the list leaves Higher enabled and Lower disabled.
		HigherBetButton.setButtonInteractable(bets.IndexOf(curr) < bets.Count - 1);
		LowerBetButton.setButtonInteractable(bets.IndexOf(curr) > 0);
	}

	public void disableButtons(){
		HigherBetButton.setButtonInteractable(false);
		LowerBetButton.setButtonInteractable(false);
	}

	public void LowerBet(){
		int index = bets.IndexOf(curr);
		if(index > 0){
			curr = bets[index - 1];
		}
		UpdateUI();
		checkButton(LowerBetButton);
		Messenger<int>.Broadcast(JOURNEY_EVENT.JOURNEY_SLOTS_BET_CHANGED, curr);
	}

	void checkButton(JourneyBetButton button) {
		// Only one repeat coroutine runs at a time; it clears its handle when the button is
		// released.
		if(buttonChecker == null){
			buttonChecker = StartCoroutine(checkButtonPressed(button));	
		}
	}

	IEnumerator<object> checkButtonPressed(JourneyBetButton button) {
		float time = 0f;
		float waitingTime = 0.5f;
		// The first repeat comes after 0.5 s held; waitingTime then squares to 0.25 and then
		// 0.0625, where it stays, being no longer above 0.15.
		while(button.pressed) {
			time += Time.deltaTime;
			if(time >= waitingTime) {
				if(button.OnClick != null) {
					button.OnClick();
					button.PlayClickSound();
				}
				if(waitingTime > 0.15f) {
					waitingTime *= waitingTime;
				}
				time = 0f;
			}
			yield return null;
		}
		buttonChecker = null;
	}
}
