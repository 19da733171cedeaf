/*
 * Rotates advice images through this object's child slots. On START_BUNDLES_ADVICES it records
 * each unique tip name with its view time and asks the asset bundle manager for the sprites,
 * grouped by bundle. Once every bundle has answered, it starts an endless coroutine that shows
 * each tip in turn for its view time. The static last sprite carries the most recently shown image
 * over to a later instance, whose Start shows it in the first slot at once. A ban destroys the
 * object and clears last.
 */
using DurakAssetBundle;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TipsManagerScipt : MonoBehaviour {
    /// <summary>
    /// Only the first instance to wake subscribes to events.
    /// </summary>
    private static TipsManagerScipt instance = null;
    private Dictionary<string, TipsInfo> Advices;
    private static Sprite last;
    private Queue<string> AdviceQueue;
    private int bundlesLeft;

    private class TipsInfo {
        public int time;
        public Sprite sprite;
    }

    void Awake() {
        if (instance == null) {
            instance = this;
            Messenger<LoadTipsView>.AddListener(USER_COMMAND.START_BUNDLES_ADVICES, LoadTips, gameObject);
            Messenger<UserBannedResponse>.AddListener(USER_COMMAND.USER_BANNED, UserBanned, gameObject);
        }
    }

    GameObject[] GAdvices;
    void Start() {
        GAdvices = new GameObject[transform.childCount];
        for (int i = 0; i < GAdvices.Length; i++) {
            GAdvices[i] = transform.GetChild(i).gameObject;
            GAdvices[i].SetActive(false);
        }
        // last is set only inside Advicing and cleared only by Destroy, so this shows a tip
        // displayed by an earlier run.
        if(TipsManagerScipt.last != null) {
            GAdvices[0].SetActive(true);
            ComponentSpriteScript spriteScript = GAdvices[0].GetComponent<ComponentSpriteScript>();
            spriteScript.SetSprite(TipsManagerScipt.last);
        }
    }

    private void LoadTips(LoadTipsView view) {
        List<TipsBunlde> tips = view.tips;
        Advices = new Dictionary<string, TipsInfo>();
        AdviceQueue = new Queue<string>();
        Dictionary<string, List<string>> listBundle = new Dictionary<string, List<string>>();
        for (int i = 0; i < tips.Count; i ++) {
            // For a duplicate name, only the first entry's view time and bundle are kept. Each
            // unique name joins AdviceQueue once.
            if(!Advices.ContainsKey(tips[i].name)) {
                Advices.Add(tips[i].name, new TipsInfo { time = tips[i].viewTime });
                AdviceQueue.Enqueue(tips[i].name);
                if (!listBundle.ContainsKey(tips[i].bundleLink)) {
                    listBundle.Add(tips[i].bundleLink, new List<string>());
                }
                listBundle[tips[i].bundleLink].Add(tips[i].name);
            }
        }
        // Example: 5 unique tips spread over 2 bundle links give bundlesLeft = 2 and two requests,
        // each naming only its own sprites.
        bundlesLeft = listBundle.Count;
        foreach (KeyValuePair<string, List<string>> bundle in listBundle) {
            DurakAssetBundleManager.Instance.GetFromAssetBundle<Sprite>(bundle.Key, bundle.Value.ToArray(), this.TipsLoaded);
        }
    }

    /// <summary>
    /// Runs once per requested bundle; the last bundle to answer starts the Advicing coroutine.
    /// </summary>
    private void TipsLoaded(AssetBundleResponseDictionary<Sprite> response) {
        Dictionary<string, Sprite> sprites = response.response;

        foreach (KeyValuePair<string, Sprite> sprite in sprites) {
            // Every returned key must be a name recorded in LoadTips; otherwise the dictionary
            // indexer throws.
            Advices[sprite.Key].sprite = sprite.Value;
        }

        if(--bundlesLeft == 0 && instance != null) {
            StartCoroutine(Advicing());
        }
    }

    IEnumerator Advicing() {
        // Needs at least one child slot and one tip, because Dequeue and Peek throw on an empty
        // queue.
        int count = GAdvices.Length;
        Queue<GameObject> gQueue = new Queue<GameObject>();
        Dictionary<GameObject, KeyValuePair<ComponentSpriteScript, AdviceScript>> advices = new Dictionary<GameObject, KeyValuePair<ComponentSpriteScript, AdviceScript>>();
        for (int i = 0; i < count; i++) {
            ComponentSpriteScript spriteScript = GAdvices[i].GetComponent<ComponentSpriteScript>();
            AdviceScript movingScript = GAdvices[i].GetComponent<AdviceScript>();
            advices.Add(GAdvices[i], new KeyValuePair<ComponentSpriteScript, AdviceScript>(spriteScript, movingScript));
            gQueue.Enqueue(GAdvices[i]);
        }
        // Slots are used round-robin: with three children, tips appear in slots 0, 1, 2, 0 and so
        // on. Each pass shows the tip at the front of AdviceQueue and moves it to the back, so
        // tips repeat in load order.
        while (true) {
            GameObject g = gQueue.Dequeue();
            g.SetActive(true);
            AdviceScript movingScript = advices[g].Value;
            ComponentSpriteScript spriteScript = advices[g].Key;
            string advice = AdviceQueue.Peek();
            TipsInfo inf = Advices[advice];
            last = inf.sprite;
            spriteScript.SetSprite(inf.sprite);
            movingScript.ShowTime = inf.time;
            // The view time is written to AdviceScript.ShowTime and read back, so the wait uses
            // whatever that property returns.
            int showTime = movingScript.ShowTime;
            AdviceQueue.Enqueue(AdviceQueue.Dequeue());

            yield return new WaitForSeconds(showTime);
            g.SetActive(false);

            gQueue.Enqueue(g);
        }
    }

    void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// The call inside takes one argument and so resolves to Object.Destroy for the GameObject, not
    /// to this method.
    /// </summary>
    void Destroy() {
        last = null;
        Destroy(gameObject);
    }

    void UserBanned(UserBannedResponse resp) {
        if (resp.IsBanned())
            Destroy();
    }
}
