/*
 * One reel of the machine; its reelId is appended to its event names. FillReel builds sector
 * objects from a SlotReelView, places them on the reel's positions and links them in a ring
 * through next. Spin scrolls the window of sectors downward one step at a time. After spinTime and
 * once SetAward has given it a target, the reel stops with that sector in the middle row.
 * StopSpinning then reports the award's animation and neighbours to SlotsController. The static
 * loadingSectors counts sector sprites still loading across all reels, and SCENE_LOADED fires when
 * it drops below 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SlotsReel : MonoBehaviour
{
    [SerializeField]
    GameObject SlotsSectorPrefab;
    [SerializeField]
    RectTransform rectTransform;
    /// <summary>
    /// Visible rows plus one hidden slot above and one below, top to bottom.
    /// </summary>
    Vector3[] Positions;
    public bool available;
    SlotsSector[] sectors;
    /// <summary>
    /// Index of the sector in the middle row; the index window is built around it.
    /// </summary>
    int currentSector;
    bool spinning;
    /// <summary>
    /// Array index of the winning sector, not its sectorId; -1 until SetAward runs.
    /// </summary>
    int AwardId;
    [SerializeField]
    AnimationClip SymbolAnimation;
    [SerializeField]
    GameObject locker;
	public int reelId;
	[SerializeField]
	ComponentSpriteScript lockerImg;
	[SerializeField]
	Text lockerText;
	/// <summary>
	/// Set on disconnect and cleared on login; while set, a running spin stops at its next step
	/// boundary.
	/// </summary>
	bool connectDead;

	public static int loadingSectors;

    void Awake()
    {
        Messenger<SlotReelView>.AddListener(EnumExtensions.GetEvent(SLOT_EVENT.FILL_SLOT_REEL_) + reelId, FillReel, gameObject);
        Messenger<int>.AddListener(EnumExtensions.GetEvent(SLOT_EVENT.SLOT_AWARD_SENT_) + reelId, SetAward, gameObject);
        Messenger<float>.AddListener(EnumExtensions.GetEvent(SLOT_EVENT.SLOT_REEL_START_SPINNING_) + reelId, StartSpinning, gameObject);
		Messenger.AddListener(SLOT_EVENT.SLOT_REFRESH_SECTORS, RefreshSectors, gameObject);
		Messenger.AddListener(CONNECTION_EVENT.CONNECTION_CLOSED, onConnectDead, gameObject);
		Messenger.AddListener(USER_COMMAND.LOGIN_SUCCESS, onLoginSuccess, gameObject);
        spinning = false;
    }

	void onLoginSuccess() {
		connectDead = false;
	}

	void onConnectDead() {
		connectDead = true;
	}

    public void FillReel(SlotReelView reel)
    {
        available = reel.available;
		if (locker != null) {
			locker.SetActive (!available);
		}
		if (!string.IsNullOrEmpty (reel.requiredUrl) && lockerImg != null) {
			SetLockerData (reel.requiredUrl, reel.requiredRank);
		}
        // Recomputed on every fill, so the current reel height is used.
        Positions = SlotsSectorsManager.CalculatePositions(SlotsController.VisiblePositions, rectTransform);
        CreateSectors(reel);
        ResetPositions();
        SetNext();
    }

    public void CreateSectors(SlotReelView reel)
    {
        if (sectors == null)
        {
            currentSector = 0;
            sectors = new SlotsSector[reel.sectors.Count];
			// Counted for each sector made, here and on a refill with more sectors. Each sector
			// decrements it once, through its main sprite.
			loadingSectors += reel.sectors.Count;
            for (int i = 0; i < sectors.Length; i++)
            {
                sectors[i] = MakeSector(rectTransform, reel.sectors[i], Positions[0], available);
            }
        }
        else
        {
            // With the same count, the objects are reused and only their views change; sprites are
            // reloaded later by RefreshSectors.
            if (sectors.Length == reel.sectors.Count)
            {
                for (int i = 0; i < sectors.Length; i++)
                {
                    sectors[i].setView(reel.sectors[i]);
                }
            }
            else
            {
                // On a count change, the first sectors are kept and new ones are made or surplus
                // ones destroyed. Going from 6 to 8 adds 2 sectors and 2 to loadingSectors; going
                // from 8 to 6 destroys sectors 6 and 7.
                SlotsSector[] list = new SlotsSector[reel.sectors.Count];
                for (int i = 0, count = Mathf.Min(reel.sectors.Count, sectors.Length); i < count; i++)
                {
                    list[i] = sectors[i];
                    list[i].setView(reel.sectors[i]);
                }
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i] == null)
                    {
                        loadingSectors++;
                        list[i] = MakeSector(rectTransform, reel.sectors[i], Positions[0], available);
                    }
                }
                for (int i = list.Length; i < sectors.Length; i++)
                {
                    Object.Destroy(sectors[i].gameObject);
                }
                // Keeps the middle sector in range after the array shrinks.
                if (currentSector >= list.Length)
				{
					currentSector = 0;
				}
                sectors = list;
            }
        }
    }

    public void ResetPositions()
    {
		// Snaps each sector in the window to its slot; sectors outside the window keep their
		// positions.
		List<int> indexes = SlotsSectorsManager.MakeIndexes(currentSector, sectors.Length, Positions.Length);
		for (int i = 0; i < indexes.Count; i++)
        {
			sectors[indexes[i]].rectTransform.localPosition = Positions[i];
        }
    }

    public void StartSpinning(float startWaitingTime)
    {
        StartCoroutine(Spin(startWaitingTime));
    }

    IEnumerator Spin(float waitingTime)
    {
        // A new spin waits for the previous one to finish.
        while (spinning)
        {
            yield return null;
        }
        spinning = true;
        AwardId = -1;
        float time = 0;
        float speed = 0;
        float maxSpeed = GetSpeed();
        // Fixed per-frame increment from this frame's deltaTime, so at a steady frame rate the
        // speed reaches maxSpeed after about spinTime seconds.
        float speedDelta = maxSpeed / SlotsController.currentView.spinTime * Time.deltaTime;
		bool received = false;
        List<int> indexes = SlotsSectorsManager.MakeIndexes(currentSector, sectors.Length, Positions.Length);
		// Middle of the window, 2 for 5 positions.
		int currentIndex = indexes.Count / 2;
		// The staggered start delay is counted into time, so it also counts toward spinTime.
		while (time <= waitingTime / 2)
        {
            time += Time.deltaTime;
            yield return null;
        }
        while (spinning)
        {
            float dt = Time.deltaTime;
            // Speed is no longer raised once the award is received; it is held rather than
            // lowered.
            if (!received && speed < maxSpeed)
            {
                speed += speedDelta;
            }
			// speed × dt is the distance moved this frame.
			bool moving = SlotsSectorsManager.MoveSectors(sectors, Positions, indexes, speed * dt);
            if (!moving)
            {
				// Stopping is decided only at step boundaries, once spinTime has passed, or at once
				// after a disconnect (currentView is null then).
				if (connectDead || SlotsController.currentView != null && time >= SlotsController.currentView.spinTime) {
	                if (AwardId >= 0 && !received)
	                {
	                    received = true;
	                }
	                // The reel stops when the award sector sits in the middle row, or
	                // unconditionally after a disconnect, on the middle sector when no award came.
	                if (AwardId == indexes[currentIndex] || connectDead)
                    {
                        // After a disconnect with no award, the middle sector is treated as the
                        // award.
                        AwardId = AwardId < 0 ? indexes[currentIndex] : AwardId;
                        StopSpinning();
                    }
				}
                // Shifts the window one step: the bottom index is dropped and the top sector's
                // next is added above. For example, [2,1,0,7,6] becomes [3,2,1,0,7].
                indexes.RemoveAt(indexes.Count - 1);
                indexes.Insert(0, sectors[indexes[0]].next);
            }
            time += dt;
            yield return null;
        }
    }

    public void StopSpinning()
    {
        spinning = false;
        // The award becomes the middle sector, so later windows centre on it.
        currentSector = AwardId;
        Animation anim = null;
        SlotsSector[] localNeighbours = new SlotsSector[2];
        if (available)
        {
            // Neighbours wrap around the ring: award 0 of 8 gives 7 and 1. A locked reel sends a
            // null animation and two null neighbours.
            localNeighbours[0] = sectors[currentSector > 0 ? currentSector - 1 : sectors.Length - 1];
            localNeighbours[1] = sectors[currentSector + 1 < sectors.Length ? currentSector + 1 : 0];
            anim = sectors[AwardId].GetComponent<Animation>();
        }
        Messenger<Animation, SlotsSector[]>.Broadcast(SLOT_EVENT.REEL_STOPPED_SPINNING, anim, localNeighbours);
    }

    void SetNext()
    {
        for (int i = 0; i < sectors.Length; i++)
        {
            // Ring link: the last sector points back to 0.
            int next = i + 1 == sectors.Length ? 0 : i + 1;
            sectors[i].next = next;
        }
    }


    public float GetSpeed()
    {
        // spinSpeed is in reel heights per second: 2 × a 300-high reel gives 600 units per second.
        return SlotsController.currentView.spinSpeed * rectTransform.rect.height;
    }

    public void SetAward(int awardId)
    {
        // Maps the server's sectorId to an array index in this reel.
        for (int i = 0; i < sectors.Length; i++)
        {
            if (sectors[i].view.sectorId == awardId)
            {
                AwardId = i;
                break;
            }
        }
		// The symbol clip is added to the award sector so RewardSender can play it by name.
		sectors[AwardId].GetComponent<Animation>().AddClip(SymbolAnimation, SlotsController.SymbolAnimName);
    }

    void RefreshSectors()
    {
        foreach (SlotsSector s in sectors)
        {
            s.RefreshSprite(available);
        }
    }

	void SetLockerData(string url, string rank)
	{
		// Locker art and rank are loaded only for a locked reel.
		if (!available)
		{
			SpritesManager.Instance.GetSprite (url, lockerImg);
			lockerText.text = rank;
		}
	}

    public SlotsSector MakeSector(RectTransform wheel, SlotSectorView sectorView, Vector3 position, bool available)
    {
        GameObject obj = Object.Instantiate(SlotsSectorPrefab, wheel);
        SlotsSector sector = obj.GetComponent<SlotsSector>();
        sector.view = sectorView;
        string url = available ? sector.view.activeUrl : sector.view.inactiveUrl;
        // Only the main sprite's load callback decrements loadingSectors; the back sprite is not
        // counted.
        sector.componentSprite.SetAction (OnSpriteLoaded);
        SpritesManager.Instance.GetSprite(url, sector.componentSprite);
        SpritesManager.Instance.GetSprite(url, sector.backComponentSprite);
        sector.rectTransform.localScale = Vector3.one;//local scale for keep them in right condition
        sector.rectTransform.localPosition = position;
        return sector;
    }

	static void OnSpriteLoaded()
	{
		loadingSectors--;
		// SCENE_LOADED is broadcast on every decrement that leaves the count below 1.
		if (loadingSectors < 1)
		{
			Messenger.Broadcast (POPUP_EVENT.SCENE_LOADED);
		}
	}
}
