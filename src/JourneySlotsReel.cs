using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One reel. Its sectors form a ring, each higher index above the one before, and the sector at
/// current sits in the middle of the three visible rows; rows count 1 to 3 from the top. Each
/// sector has a chain drawn over it.
/// </summary>
public class JourneySlotsReel : MonoBehaviour {
	[SerializeField]
	ComponentSpriteScript sectorPrefab;
	[SerializeField]
	JourneySlotsChain chainPrefab;
	[SerializeField]
	RectTransform sectorsRoot;
	[SerializeField]
	RectTransform chainsRoot;
	// Sectors per second while spinning.
	[SerializeField]
	float speed = 12f;

	public bool spinning;
	List<JourneySectorView> views;
	List<ComponentSpriteScript> sectors = new List<ComponentSpriteScript>();
	List<JourneySlotsChain> chains = new List<JourneySlotsChain>();
	List<int> shownChains = new List<int>();
	float current;
	int reward = -1;
	int loading;

	/// <summary>
	/// Takes new sector data. Sectors are made again only when their count changes, so data that
	/// comes in while the reel spins leaves it turning.
	/// </summary>
	public void SetItems(JourneyReelView reel) {
		views = reel.sectors;
		if(sectors.Count != views.Count) {
			for(int i=0; i<sectors.Count; i++) {
				Destroy(sectors[i].gameObject);
				Destroy(chains[i].gameObject);
			}
			sectors.Clear();
			chains.Clear();
			shownChains.Clear();
			for(int i=0; i<views.Count; i++) {
				sectors.Add(Instantiate(sectorPrefab, sectorsRoot));
				chains.Add(Instantiate(chainPrefab, chainsRoot));
				shownChains.Add(-1);
			}
			current = 0;
		}
		loading = views.Count;
		for(int i=0; i<views.Count; i++) {
			sectors[i].SetAction(delegate { loading--; });
			SpritesManager.Instance.GetSprite(views[i].url, sectors[i]);
		}
		Place();
	}

	public bool SpritesLoaded() {
		return loading <= 0;
	}

	/// <summary>
	/// A visible chain whose count changed fades to its new sprite; the others are set at once.
	/// </summary>
	public void UpdateChains() {
		for(int i=0; i<chains.Count; i++) {
			chains[i].SetCount(views[i].chains);
			if(shownChains[i] >= 0 && shownChains[i] != views[i].chains && chains[i].gameObject.activeInHierarchy) {
				chains[i].AnimateSprite();
			} else {
				chains[i].SetSpriteInstant();
			}
			shownChains[i] = views[i].chains;
		}
	}

	/// <summary>
	/// spinning is true from this call until the reel stops on the reward set with SetReward.
	/// </summary>
	public void StartSpinning(float delay) {
		spinning = true;
		reward = -1;
		StartCoroutine(Spin(delay));
	}

	public void SetReward(int sectorId) {
		reward = views.FindIndex(v => v.sectorId == sectorId);
	}

	IEnumerator<object> Spin(float delay) {
		yield return new WaitForSeconds(delay);
		while(true) {
			float move = speed * Time.deltaTime;
			// Stops once the reward sector would reach the middle row within this frame's move.
			if(reward >= 0 && Mathf.Repeat(reward - current, sectors.Count) <= move) {
				current = reward;
				Place();
				spinning = false;
				yield break;
			}
			current = Mathf.Repeat(current + move, sectors.Count);
			Place();
			yield return null;
		}
	}

	/// <summary>
	/// Plays the win animation of the sectors in the given rows and returns those animations.
	/// </summary>
	public List<Animation> OnStopSpinning(List<int> rows) {
		List<Animation> anims = new List<Animation>();
		foreach(int row in rows) {
			Animation anim = sectors[(int)Mathf.Repeat(Mathf.RoundToInt(current) + 2 - row, sectors.Count)].GetComponent<Animation>();
			anim.Play();
			anims.Add(anim);
		}
		return anims;
	}

	/// <summary>
	/// Puts each sector and its chain at its ring distance from the middle row, one row a third of
	/// the reel's height; only the rows in view stay active.
	/// </summary>
	void Place() {
		float row = (transform as RectTransform).rect.height / 3f;
		int count = sectors.Count;
		for(int i=0; i<count; i++) {
			float distance = Mathf.Repeat(i - current + count / 2f, count) - count / 2f;
			Vector3 position = new Vector3(0, distance * row, 0);
			bool visible = Mathf.Abs(distance) < 1.5f;
			sectors[i].transform.localPosition = position;
			sectors[i].gameObject.SetActive(visible);
			chains[i].SetPosition(position);
			chains[i].gameObject.SetActive(visible);
		}
	}
}
