/*
 * Shows one warning tip at a time: a text label plus an animated object that is switched on
 * together with a warning sound. Tips arrive either as raw strings from the TEXT_MESSAGE event or
 * as the predefined TIPS instances. While a tip is showing, further tips are dropped until
 * HideTips or OnDisable clears the Active flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameTipsScript : MonoBehaviour {
    /// <summary>
    /// Wraps one fixed message; the fields below hold user-facing warning texts.
    /// </summary>
    public class TIPS {
        public TIPS(string tipsDesc) {
            this.TipsDesc = tipsDesc;
        }
        public string TipsDesc { get; private set; }
    }

    public TIPS FAIL_THROW = new TIPS("СЕЙЧАС НЕ ВАША ОЧЕРЕДЬ ХОДИТЬ!");
    public TIPS FULL_TABLE = new TIPS("СТОЛ ЗАПОЛНЕН!");
    public TIPS FAIL_TOSS = new TIPS("ЭТОЙ КАРТЫ НЕТ НА СТОЛЕ!");
    public TIPS FAIL_BROKE_OFF = new TIPS("ЭТОЙ КАРТОЙ НЕЛЬЗЯ ПОБИТЬСЯ!");
    public TIPS FAIL_SWAP = new TIPS("ЭТОЙ КАРТОЙ НЕЛЬЗЯ ПЕРЕВЕСТИ ХОД!");
    public TIPS FAIL_TRUMP = new TIPS("ВЫБЕРИТЕ КАРТУ, КОТОРУЮ БЬЕТЕ!");
    public TIPS FAIL_SHARPER_TOSS = new TIPS("ЭТО ШУЛЕРСКАЯ КАРТА!");
    public TIPS FAIL_SWAP_TRUMP = new TIPS("ВЫБЕРИТЕ, БИТЬСЯ ИЛИ ПЕРЕВЕСТИ!");

    public static GameTipsScript Instance = null;

    [SerializeField]
    private Animator tipsAnimator;
    [SerializeField]
    private Text tipsText;
    private bool Active = false;

    void Awake() {
        if (Instance == null) {
            Instance = this;
            Messenger<string>.AddListener(DURAK_COMMAND.TEXT_MESSAGE, this.ShowTips, gameObject);
        }
    }

    void OnDestroy() {
        Instance = null;
    }

    /// <summary>
    /// Resetting the flag here means a ShowTips call after re-enabling is not blocked.
    /// </summary>
    void OnDisable() {
        Active = false;
        tipsAnimator.gameObject.SetActive(Active);
    }

    private void ShowTips(string msg) {
        // A tip that arrives while another is shown is ignored, not queued.
        if (!Active) {
            tipsText.text = msg;
            Active = true;
            tipsAnimator.gameObject.SetActive(Active);
            // AudioScript.Instance must exist whenever a tip is shown.
            AudioScript.Instance.Play(AudioScript.Instance.PlayerWarning);
        }
    }

    public void ShowTips(TIPS tips) {
        ShowTips(tips.TipsDesc);
    }

    public void HideTips() {
        Active = false;
        tipsAnimator.gameObject.SetActive(Active);
    }

    /// <summary>
    /// Turns the tip object on, polls every frame until the animator's base layer sits in the
    /// GameTipsAnimation state outside a transition, then turns the object off.
    /// </summary>
    IEnumerator EnableTips() {
        tipsAnimator.gameObject.SetActive(true);

        bool closedStateReached = false;
        while (!closedStateReached) {
            // Если это не переход, и мы находимся в искомом состоянии
            if (!tipsAnimator.IsInTransition(0)) {
                closedStateReached = tipsAnimator.GetCurrentAnimatorStateInfo(0).IsName("GameTipsAnimation");
            }
            yield return new WaitForEndOfFrame();
        }

        tipsAnimator.gameObject.SetActive(false);
    }

}
