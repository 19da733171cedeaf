/*
 * Draws the slot progress bar from SlotsController.currentView and animates it after each spin.
 * AnimateProgress plays a shine clip that moves progressPosition upward and converts that height
 * into progress, raising the bar behind the shine until the target. When the goal is reached, it
 * adds the upgrade-point reward to the view. On a normal run it ends by broadcasting
 * SLOT_PROGRESS_SET, which SlotsController needs before it starts the reels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SlotsProgress : MonoBehaviour
{
	[SerializeField]
	RectTransform Mask;
	[SerializeField]
	GameObject Stub;
	[SerializeField]
	GameObject ProgressBar;
	[SerializeField]
	Text CounterText;
	[SerializeField]
	Text ProgressAwardText;
	[SerializeField]
	Animation ShineAnim;

	[SerializeField]
	Animation UpgradePointsAnim;

	[SerializeField]
	Image[] shines;

	[SerializeField]
	RectTransform progressPosition;
	[SerializeField]
	RectTransform upgradePoints;
	/// <summary>
	/// Negative mask height; used as offsetMax.y, it pulls the mask's top edge down to hide the
	/// whole bar.
	/// </summary>
	float maxHeight;

	void Awake()
	{
		Messenger<int>.AddListener(SLOT_EVENT.ANIMATE_SLOT_PROGRESS, StartAnimation, gameObject);
		Messenger<float>.AddListener(SLOT_EVENT.SET_SLOT_PROGRESS, SetProgress, gameObject);
		Messenger.AddListener(SLOT_EVENT.SET_SLOT_PROGRESS_GOAL, SetGoalText, gameObject);
		// A lost link drops the spin and its view, so its progress animation ends with it.
		Messenger.AddListener(CONNECTION_EVENT.CONNECTION_CLOSED, StopAllCoroutines, gameObject);
		maxHeight = -Mask.rect.height;
	}

	void StartAnimation(int Value)
	{
		StartCoroutine(AnimateProgress(Value));
	}

	IEnumerator AnimateProgress(int Value)
	{
		// Caps the target at maxProgress, for example 12 with a max of 10 becomes 10.
		Value = Value > SlotsController.currentView.maxProgress ? SlotsController.currentView.maxProgress : Value;
		float newCurr = SlotsController.currentView.currentProgress;
		if (Value > 0 && newCurr != Value)
		{
			for (int i = 0; i < shines.Length; i++)
			{
				shines[i].enabled = true;
			}
			ShineAnim.Play();
			// Waits until the shine clip has moved progressPosition up to y 0 or above before
			// progress is read from it.
			while (progressPosition.anchoredPosition.y < 0)
			{
				yield return null;
			}
		}
		while (newCurr != Value)
		{
			float currentProgress = newCurr;
			// Shine height as a fraction of the mask, scaled to progress units: y 100 on a
			// 200-high mask with max 10 gives 5.
			float shineProgress = progressPosition.anchoredPosition.y / -maxHeight * SlotsController.currentView.maxProgress;
			foreach (Image im in shines)
			{
				// Shines fade as the shine nears the target, reaching alpha 0 at Value.
				im.color = new Color(im.color.r, im.color.g, im.color.b, 1 - shineProgress/Value);
			}
			// Keeps the larger value, so the bar never moves backward while the shine rises.
			newCurr = Mathf.Max(currentProgress, shineProgress);
			if (newCurr >= Value)
			{
				newCurr = Value;
				ShineAnim.Stop();
				// Parks the shine marker below the bar so the next run starts below 0 again.
				progressPosition.anchoredPosition = new Vector3(0, -50, 0);
				for (int i = 0; i < shines.Length; i++)
				{
					shines[i].enabled = false;
					shines[i].color = new Color(shines[i].color.r, shines[i].color.g, shines[i].color.b, 1);
				}
			}
			if (shineProgress > currentProgress)
			{
				SetProgress(newCurr);
			}
			yield return null;
		}
		// The goal reward is added to the view locally and announced, so SlotsController redraws
		// the points.
		if (Value >= SlotsController.currentView.maxProgress && SlotsController.currentView.maxProgress > 0)
		{
			UpgradePointsAnim.Play();
			AudioScript.Instance.Play(SlotsAudio.Instance.SlotsProgressGoalReached);
			while (UpgradePointsAnim.isPlaying)
			{
				yield return null;
			}
			SlotsController.currentView.upgradePoints += SlotsController.currentView.upgradePointsReward;
			Messenger.Broadcast(SLOT_EVENT.SET_SLOTS_CURRENT_UPGRADE_POINTS);
		}
		Messenger.Broadcast(SLOT_EVENT.SLOT_PROGRESS_SET);
	}

	/// <summary>
	/// A negative value, or a maxProgress of zero or below (no goal), shows the stub instead of the
	/// bar. A value above max is redrawn as max.
	/// </summary>
	void SetProgress(float Value)
	{
		if (SlotsController.currentView.maxProgress > 0)
		{
			if (Value >= 0 && Value <= SlotsController.currentView.maxProgress)
			{
				SetStubEnabled(false);
				// Mask top offset scales with the unfilled share: max 10, value 4, height 200
				// gives -200 × 0.6 = -120, showing 40%.
				Mask.offsetMax = new Vector2(Mask.offsetMax.x, maxHeight * (1 - Value / SlotsController.currentView.maxProgress));
				// Stored progress is truncated to an int.
				SlotsController.currentView.currentProgress = (int)Value;
				SetGoalText();
			}
			else
			{
				if (Value < 0)
				{
					SetStubEnabled(true);
				}
				else
				{
					SetProgress(SlotsController.currentView.maxProgress);
				}
			}
		}
		else
		{
			SetStubEnabled(true);
		}
	}

	void SetStubEnabled(bool enabled)
	{
		// The upgrade points marker is reset to its anchor whichever of stub and bar is shown.
		upgradePoints.anchoredPosition = Vector3.zero;
		Stub.SetActive(enabled);
		ProgressBar.SetActive(!enabled);
	}

	void SetGoalText()
	{
		CounterText.text = SlotsController.currentView.currentProgress + "/" + SlotsController.currentView.maxProgress;
		ProgressAwardText.text = SlotsController.currentView.upgradePointsReward.ToString();
	}
}
