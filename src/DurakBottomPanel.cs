/*
 * Drives the local player's bottom panel in a Durak card game: a turn-timer button whose slider,
 * sprite and caption follow the list of user actions passed in, plus the help, take-back-card and
 * show-discard buttons. InitUserActions is the main entry point. It clears the timer button's
 * listeners and picks a fallback caption, starts the countdown through SetTimer, then walks the
 * actions, attaching a click handler and caption for each. Captions are staged in newText and
 * applied in Update, which also moves the slider and fires the animator trigger when the caption
 * changed. Shared flags carry state between calls and decide whether resets and fallback captions
 * may overwrite the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;

public class DurakBottomPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject smilesButton;
    [SerializeField]
    private Sprite activeHelp;
    [SerializeField]
    private Sprite inActiveHelp;
    [SerializeField]
    private Sprite helpOn;
    [SerializeField]
    private Sprite activeBackCard;
    [SerializeField]
    private Sprite inActiveBackCard;
    [SerializeField]
    GameObject myTimerGO;
    [SerializeField]
    Slider progressSlider;
    [SerializeField]
    Animator progressAnimator;
    [SerializeField]
    Image timerImage;
    [SerializeField]
    Text progressText;

    RectTransform rectProgress;

    /// <summary>
    /// Start of the countdown, in milliseconds from DateTime.Now ticks; zero on both this and
    /// endTime means no timer is running.
    /// </summary>
    long startTime = 0;
    long endTime = 0;
    /// <summary>
    /// Moment the visible slider reaches zero; it can differ from endTime, which is when the
    /// countdown is cleared.
    /// </summary>
    long leftEndTime = 0;

    [SerializeField]
    Sprite attackProgress;
    [SerializeField]
    Sprite targetProgress;
    [SerializeField]
    Sprite inActiveProgress;
    float progressLength = 552f;
    [SerializeField]
    GameObject backCardPriceGO;
    [SerializeField]
    GameObject helpPriceGO;
    [SerializeField]
    Image backCardButtonImage;
    [SerializeField]
    Image helpButtonImage;
    [SerializeField]
    GameObject showTrashCardsBtnGO;
    [SerializeField]
    LeagueCoinScript leagueCoinScript;
    [SerializeField]
    AvatarGroupScript avatarGroupScript;
    [SerializeField]
    GameObject countryFlagGO;
    [SerializeField]
    GameObject winCrownGO;
    /// <summary>
    /// Armed once fill is above the threshold, so the reminder fires only once per crossing
    /// downward.
    /// </summary>
    bool vibrate = false;
    /// <summary>
    /// Fraction of the turn left at which the device vibrates and the reminder sound plays.
    /// </summary>
    float vibratePercentsNormalizedValue = 0.25f;
    private bool activeProgress;
    private Vector2 newProgress;
    private Sprite newSprite;
    private string newText = string.Empty;
    private bool needUpdateTimer;
    private bool canBackCard;
    private bool canTakeIdiotHelp;
    private bool waitConfirmFromUsers;
    private bool waitMyConfirm;
    private bool isMyEmptyCardReached;
    /// <summary>
    /// Last action applied by InitUserActions; it is kept when a later call passes an empty list.
    /// </summary>
    private USER_ACTION currentAction;
    /// <summary>
    /// Pending re-enable of the show-discard button; while it is non-null,
    /// SetShowTrashCardsAvailable leaves the button disabled.
    /// </summary>
    private Coroutine waitShowTrashCardCoroutine;
    private TouchScreenKeyboard keyb;
    [SerializeField]
    Button helpThrowCardButton;
    [SerializeField]
    Button backCardButton;
    #region MONO
    void Awake()
    {
        // Handlers are registered in Awake, not OnEnable, so they are added once, while Default
        // and the avatar reload run on every enable.
        Messenger.AddListener(DURAK_EVENT.SET_DEFAULT_GAME, HardDefault, gameObject);
        Messenger<ThrashCardsResponse>.AddListener(DURAK_COMMAND.TRASH_CARDS, EnableTrashButton, gameObject);
        Messenger<bool>.AddListener(DURAK_EVENT.ENABLE_WIN_CROWN, SetWinCrownEnabled, gameObject);
        InitButtons();
    }
    void OnEnable()
    {
        Default();
        // Reloads the local player's avatar group each time the panel becomes active.
        AvatarManager.Instance.GetAvatarGroup(AvatarManager.Instance.MyAvatarUrl, AvatarManager.Instance.MyFrameUrl, AvatarManager.Instance.MyFlagUrl, avatarGroupScript, true, 0);
        // Any coroutine started earlier stops when the object is disabled, so the handle is
        // dropped to let the show-discard button become interactable again.
        waitShowTrashCardCoroutine = null;
        rectProgress = myTimerGO.transform as RectTransform;
    }

    void OnDisable()
    {
        Default();
        SetWinCrownEnabled(false);
    }
    void Update()
    {
        MoveProgress();
        UpdateProgress();
        UpdateNewSpriteAndText();
    }

    /// <summary>
    /// Fires the animator trigger at most once per frame, after CheckUpdateProgress flagged a
    /// caption change.
    /// </summary>
    private void UpdateProgress()
    {
        if (needUpdateTimer)
        {
            needUpdateTimer = false;
            progressAnimator.SetTrigger("Update");
        }
    }
    #endregion

    #region Actions
    private void InitButtons()
    {
        // Listeners are cleared first so repeated wiring never stacks duplicate handlers.
        helpThrowCardButton.onClick.RemoveAllListeners();
        helpThrowCardButton.onClick.AddListener(() => HighlightAvailableCards());
        backCardButton.onClick.RemoveAllListeners();
        backCardButton.onClick.AddListener(() => BackCard());
    }

    /// <summary>
    /// Example: timer 20000 and leftTimer 15000 give turnLength 20000 and start at fill 0.75, which
    /// arms vibrate; at 10000 ms fill is 0.25 and the reminder fires; from 15000 ms fill goes below
    /// zero until endTime at 20000 ms clears the timer.
    /// </summary>
    private void MoveProgress()
    {
        if (startTime > 0 && endTime > 0)
        {
            long now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            long turnLength = endTime - startTime;
            long timeLeft = leftEndTime - now;
            float fill = (float)timeLeft / turnLength;
            if (!vibrate)
            {
                if (fill > vibratePercentsNormalizedValue)
                {
                    vibrate = true;
                }
            }
            else
            {
                if (fill <= vibratePercentsNormalizedValue)
                {
                    Vibrate();
                    AudioScript.Instance.Play(AudioScript.Instance.PlayerReminder);
                    vibrate = false;
                }
            }
            SetProgress(fill);
            // The timer is cleared on endTime, not leftEndTime, so the slider is forced to zero
            // only once the full turn has passed.
            if (now >= endTime)
            {
                startTime = 0;
                endTime = 0;
                leftEndTime = 0;
                SetProgress(0);
            }
        }
    }

    private static void Vibrate()
    {
        Handheld.Vibrate();
    }

    private void SetProgress(float fill)
    {
        progressSlider.value = fill;
    }
    /// <summary>
    /// Setting currentAction to UNKNOW first makes Default skip its CONFIRM guard, so the panel is
    /// always fully reset.
    /// </summary>
    private void HardDefault()
    {
        currentAction = USER_ACTION.UNKNOW;
        Default();
    }

    #endregion
    /// <summary>
    /// In the CONFIRM state nothing is reset, so a pending ready prompt keeps its caption and
    /// timer.
    /// </summary>
    private void Default()
    {
        if (currentAction != USER_ACTION.CONFIRM)
        {
            progressText.color = Color.white;
            startTime = 0;
            endTime = 0;
            leftEndTime = 0;
            timerImage.sprite = inActiveProgress;
            SetProgress(1f);
            // While waiting for other players to confirm, the current caption is left on screen.
            if (currentAction != USER_ACTION.WAIT_CONFIRM_ANOTHER)
            {
                progressText.text = "ЖДЕМ ИГРОКОВ";
            }
            newText = String.Empty;
            // Greys out and disables the help, take-back and show-discard buttons.
            SetActiveGoldFunction(false);
        }
    }
    /// <summary>
    /// Toggling the object runs OnDisable (reset and hide the crown) and OnEnable (reset, avatar
    /// reload, coroutine handle cleared) around an explicit Default.
    /// </summary>
    public void SetDefaultState()
    {
        gameObject.SetActive(false);
        Default();
        gameObject.SetActive(true);
    }
    public void SetBackCardPrice(int price)
    {
        backCardPriceGO.SetActive(true);
        backCardPriceGO.GetComponentInChildren<Text>().text = price.ToString();
    }

    public void SetHelpPrice(int price)
    {
        // A price of zero or less hides the price label instead of showing it.
        if (price <= 0)
            helpPriceGO.SetActive(false);
        else
        {
            helpPriceGO.SetActive(true);
            helpPriceGO.GetComponentInChildren<Text>().text = price.ToString();
        }
    }

    public void HighlightAvailableCards()
    {
        // Help requests are sent only during a started game and not once the player's cards have
        // run out.
        if (DurakController.instance.startGame && currentAction != USER_ACTION.EMPTY_CARD)
        {
            DurakBuffer.NeedHelp();
        }
    }

    public void ShowThrashCards()
    {
        // After the player runs out of cards no request is sent, but the log line below still
        // runs.
        if (!isMyEmptyCardReached)
        {
            DurakBuffer.ShowTrashCards();

            showTrashCardsBtnGO.GetComponent<Button>().interactable = false;
            if (waitShowTrashCardCoroutine != null)
            {
                StopCoroutine(waitShowTrashCardCoroutine);
                waitShowTrashCardCoroutine = null;
            }
            // The button is re-enabled after 5 seconds if no answer arrives; EnableTrashButton
            // restarts this wait with 3 seconds when the answer comes.
            waitShowTrashCardCoroutine = StartCoroutine(WaitEndEnableTrashButton(5));
        }
        Debug.Log("Sended request");
    }
    private void EnableTrashButton(ThrashCardsResponse response)
    {
        // Queues the response before restarting the wait, so the button reopens 3 seconds after
        // the answer, not after the request.
        response.addToQueue();
        Debug.Log("Trash answer received");
        if (waitShowTrashCardCoroutine != null)
        {
            StopCoroutine(waitShowTrashCardCoroutine);
            waitShowTrashCardCoroutine = null;
        }
        waitShowTrashCardCoroutine = StartCoroutine(WaitEndEnableTrashButton(3));
    }
    IEnumerator WaitEndEnableTrashButton(float pauseValue)
    {
        yield return new WaitForSeconds(pauseValue);
        showTrashCardsBtnGO.GetComponent<Button>().interactable = true;
        waitShowTrashCardCoroutine = null;
    }

    public void ClearMyTimer()
    {
        // Skipped while the ready prompt is pending, so the confirm caption is not replaced.
        if (!waitMyConfirm && currentAction != USER_ACTION.CONFIRM)
        {
            SetTimer(0, 0, false, false);
            string text = "ЖДЕМ ИГРОКОВ";
            SetNewText(text);
        }
    }

    public void BackCard()
    {
        Debug.Log("Sended request");
        DurakBuffer.BackCard();
    }

    /// <summary>
    /// The sprite follows activity and role: target or attacker sprite when active, otherwise the
    /// inactive sprite; a timer of zero or less stops the countdown but still fills the slider.
    /// </summary>
    private void SetTimer(int timer, int leftTimer, bool isTarget, bool active)
    {
        Sprite newSprite = null;
        if (active)
        {
            if (isTarget)
            {
                newSprite = targetProgress;
            }
            else
            {
                newSprite = attackProgress;
            }
        }
        else
        {
            newSprite = inActiveProgress;
        }
        SetNewSprite(newSprite);

        if (timer > 0)
        {
            // Both end moments are taken from the same start, so leftTimer is measured from now
            // rather than from the server's turn start.
            startTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            endTime = startTime + timer;
            leftEndTime = startTime + leftTimer;
            SetProgress(1);
        }
        else
        {
            startTime = 0;
            endTime = 0;
            leftEndTime = 0;
            SetProgress(1);
        }
    }
    public void InitUserActions(List<USER_ACTION> userActions, int timer, int leftTimer, bool isTarget, bool canBackCard, bool canTakeIdiotHelp)
    {
        // The old caption is saved so CheckUpdateProgress can tell whether this call changed it.
        string oldText = newText;
        Sprite oldSprite = newSprite;
        this.canBackCard = canBackCard;
        this.canTakeIdiotHelp = canTakeIdiotHelp;

        // Must run before the actions loop, because it removes the previous handlers and sets the
        // fallback caption that the cases below may overwrite.
        RemoveOnClickListener(myTimerGO);
        bool active = DurakController.instance.IsActive();
        // When the controller hides timers, a zero timer is passed and SetTimer clears the
        // countdown.
        SetTimer(DurakController.instance.ShowTimer() ? timer : 0, leftTimer, isTarget, active);
        bool setInActiveProgress = false;
        // Each action adds its own handler to the same button, and the caption from the last
        // captioned action wins.
        foreach (USER_ACTION action in userActions)
        {
            currentAction = action;
            switch (action)
            {
                case USER_ACTION.SKIP:
                    SetEndTurnListener(myTimerGO);
                    setInActiveProgress = true;
                    break;
                case USER_ACTION.ADDITIONAL_SKIP:
                case USER_ACTION.SKIP_CUMSHOT:
                    SetAdditionalEndTurnListener(myTimerGO, action);
                    setInActiveProgress = true;
                    break;
                case USER_ACTION.TAKE_ON_HAND:
                    SetGetCardsListener(myTimerGO);
                    setInActiveProgress = true;
                    break;
                case USER_ACTION.THROW:
                case USER_ACTION.ADDITIONAL_THROW:
                case USER_ACTION.BROKE_OFF:
                    SetThrowListener(myTimerGO);
                    setInActiveProgress = true;
                    break;
                case USER_ACTION.CONFIRM:
                    ConfirmListener(myTimerGO);
                    setInActiveProgress = true;
                    break;
                case USER_ACTION.WAIT_CONFIRM_ANOTHER:
                    WaitConfirmAnother(myTimerGO);
                    break;
                case USER_ACTION.EMPTY_CARD:
                    EmptyCard(myTimerGO);
                    break;
                case USER_ACTION.SWAP_TARGET:
                    setInActiveProgress = true;
                    break;
                case USER_ACTION.WAIT_NEW_GAME:
                    WaitNewGame(myTimerGO);
                    setInActiveProgress = true;
                    break;
                default:
                    break;
            }
        }

        // With no actions before the game starts, a pending confirm keeps the waiting caption; any
        // other state fully resets the panel.
        if (!DurakController.instance.startGame && userActions.Count == 0)
        {
            if (currentAction == USER_ACTION.CONFIRM || currentAction == USER_ACTION.WAIT_CONFIRM_ANOTHER)
            {
                newText = "ЖДЕМ ИГРОКОВ";
            }
            else
            {
                SetDefaultState();
            }
        }

        // Only when no action in the list set the flag is the sprite from SetTimer replaced by the
        // inactive one.
        if (!setInActiveProgress)
        {
            SetNewSprite(inActiveProgress);
        }
        CheckUpdateProgress(oldText, oldSprite);
    }

    private void SetEndTurnListener(GameObject button)
    {
        button.GetComponent<Button>().onClick.AddListener(() => DurakController.instance.EndTurn());
        string text = "БИТО";
        SetNewText(text);
    }

    private void SetAdditionalEndTurnListener(GameObject button, USER_ACTION userAction)
    {
        button.GetComponent<Button>().onClick.AddListener(() => DurakController.instance.EndAdditionalThrow());
        string text = userAction == USER_ACTION.SKIP_CUMSHOT ? "ПАС" : "БИТО";
        SetNewText(text);
    }

    private void SetGetCardsListener(GameObject button)
    {
        button.GetComponent<Button>().onClick.AddListener(() => DurakController.instance.GetCards());
        // The caption depends on whether the game is in the additional-throw-after-taking state.
        string text = DurakController.instance.CurrentGameState == GAME_STATE.ADDITIONAL_THROW_AFTER_ADD_ON_HANDS ? "ВЗЯТЬ" : "БЕРУ";
        SetNewText(text);
    }

    /// <summary>
    /// Adds no click handler; only the caption changes.
    /// </summary>
    private void SetThrowListener(GameObject button)
    {
        string text = "МОЙ ХОД";
        SetNewText(text);
    }

    private void ConfirmListener(GameObject button)
    {
        waitMyConfirm = true;
        button.GetComponent<Button>().onClick.AddListener(() =>
        {
            DurakBuffer.ConfirmedFromUser();
            waitMyConfirm = false;
        });
        // The flag was set just above, so the ready caption is always queued here; the click
        // handler clears the flag after sending the confirmation.
        if (waitMyConfirm)
        {
            string text = "ГОТОВ ИГРАТЬ!";
            SetNewText(text);
        }
    }
    private void WaitConfirmAnother(GameObject button)
    {
        string text = "ГОТОВ!";
        // Keeps RemoveOnClickListener from overwriting this caption until the game starts.
        waitConfirmFromUsers = true;
        SetNewText(text);
    }

    private void EmptyCard(GameObject button)
    {
        // Blocks the show-discard request, the help image update and the fallback caption until a
        // later call sees cards in hand again.
        isMyEmptyCardReached = true;
        string text = "ИГРА ЗАВЕРШЕНА";
        SetNewText(text);
        SetActiveGoldFunction(false);
        DurakController.instance.SetIsEmptyCards(true);
    }
    private void WaitNewGame(GameObject button)
    {
        isMyEmptyCardReached = true;
        string text = "ИГРА ЗАВЕРШЕНА";
        SetNewText(text);
        SetActiveGoldFunction(false);
        DurakController.instance.SetIsEmptyCards(true);
    }

    private void RemoveOnClickListener(GameObject button)
    {
        button.GetComponent<Button>().onClick.RemoveAllListeners();
        if (DurakController.instance.CurrentGameState == GAME_STATE.DEAL_CARDS)
        {
            Debug.Log("Deal cards");
        }
        string fallbackText;
        // Outside dealing, a game that has not started shows the waiting caption and a started one
        // shows the opponent's-turn caption.
        if (!DurakController.instance.startGame && DurakController.instance.CurrentGameState != GAME_STATE.DEAL_CARDS)
        {
            fallbackText = "ЖДЕМ ИГРОКОВ";
        }
        else if (DurakController.instance.CurrentGameState == GAME_STATE.DEAL_CARDS)
        {
            fallbackText = "РАЗДАЧА КАРТ";
        }
        else
        {
            fallbackText = "ХОД СОПЕРНИКА";
        }
        // Having cards again during a started game lifts the out-of-cards state set by EmptyCard
        // or WaitNewGame.
        if (DurakController.instance != null && MyCards.Instance != null && DurakController.instance.startGame && MyCards.Instance.GetMyCardsCount() > 0)
        {
            isMyEmptyCardReached = false;
        }
        if (!waitConfirmFromUsers && !waitMyConfirm && !isMyEmptyCardReached)
        {
            SetNewText(fallbackText);
        }
        else
        {
            // When a wait flag blocked the fallback caption, it is released for the next call:
            // confirm waits end once the game starts, the out-of-cards state ends while it has
            // not.
            if (DurakController.instance.startGame)
            {
                waitConfirmFromUsers = false;
                waitMyConfirm = false;
            }
            else
            {
                isMyEmptyCardReached = false;
            }
        }
        // The paid buttons are enabled only during a started game, each by its own availability
        // rule.
        SetActiveGoldFunction(DurakController.instance.startGame);
    }

    private void SetActiveGoldFunction(bool active)
    {
        if (active)
        {
            SetHelpImg();
            SetBackCardAvailable();
            SetShowTrashCardsAvailable();
        }
        else
        {
            // Holds the child count, so subtracting one addresses the last child, which is hidden
            // here and shown by SetShowTrashCardsAvailable.
            int lastChildIndex = showTrashCardsBtnGO.transform.childCount;
            helpButtonImage.sprite = inActiveHelp;
            backCardButtonImage.sprite = inActiveBackCard;
            showTrashCardsBtnGO.transform.GetChild(lastChildIndex - 1).gameObject.SetActive(false);
            showTrashCardsBtnGO.GetComponentInChildren<Button>().interactable = false;
            // In the Windows editor the help button stays interactable, matching SetHelpAvailable.
            if (Application.platform != RuntimePlatform.WindowsEditor)
                helpThrowCardButton.interactable = false;
            backCardButton.interactable = false;
        }
    }

    private void SetBackCardAvailable()
    {
        backCardButtonImage.sprite = canBackCard ? activeBackCard : inActiveBackCard;
        backCardButton.interactable = canBackCard;
    }

    private void SetHelpAvailable()
    {
        helpButtonImage.sprite = canTakeIdiotHelp ? activeHelp : inActiveHelp;
        if (Application.platform != RuntimePlatform.WindowsEditor)
            helpThrowCardButton.interactable = canTakeIdiotHelp;
        else helpThrowCardButton.interactable = true;
    }
    private void SetShowTrashCardsAvailable()
    {
        int lastChildIndex = showTrashCardsBtnGO.transform.childCount;
        showTrashCardsBtnGO.transform.GetChild(lastChildIndex - 1).gameObject.SetActive(true);
        // While a re-enable wait is pending, the button stays disabled until the coroutine ends.
        if (waitShowTrashCardCoroutine == null)
        {
            showTrashCardsBtnGO.GetComponentInChildren<Button>().interactable = true;
        }
    }
    private void SetHelpImg()
    {
        if (!isMyEmptyCardReached)
        {
            // In the idiot state the help button only shows the active-help sprite and its
            // interactable state is left unchanged.
            if (InGameActionsController.instance.IsIdiot)
            {
                helpButtonImage.sprite = helpOn;
            }
            else
            {
                SetHelpAvailable();
            }
        }
    }
    private void UpdateNewSpriteAndText()
    {
        if (newSprite != null)
        {
            timerImage.sprite = newSprite;
        }
        // An empty staged caption leaves the current text on screen, which Default relies on when
        // it clears newText.
        if (newText != null && newText.Length > 0)
        {
            progressText.text = newText;
        }
    }

    private void SetNewText(string text)
    {
        newText = text;
    }

    /// <summary>
    /// Applies the sprite at once, unlike captions, which wait for the next Update.
    /// </summary>
    private void SetNewSprite(Sprite sprite)
    {
        timerImage.sprite = sprite;
    }

    private void CheckUpdateProgress(string oldText, Sprite oldSprite)
    {
        // Only a caption change fires the animator; the old sprite is not compared.
        if (!oldText.Equals(newText))
        {
            needUpdateTimer = true;
        }
    }

    public void SetWinCrownEnabled(bool value)
    {
        winCrownGO.SetActive(value);
    }
}
