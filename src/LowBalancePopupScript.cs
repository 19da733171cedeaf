/*
 * Builds the low-balance popup: a list of offer rows inside container plus an optional bonus block
 * with a countdown. InitItems clears rows from any earlier call, rewires the close buttons, picks
 * one prefab per shop item with delimiters between rows, then sets up the bonus block. Every
 * instantiated row and delimiter is recorded in instantiatedOfferGOs so the next initialisation
 * can destroy it. Update drives the bonus countdown each frame and switches the block to its ready
 * state when the timer runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LowBalancePopupScript : Popup<LowBalanceView>
{
    [SerializeField] private Button parentButton;
    [SerializeField] private Button closeButton;
    [SerializeField] private RectTransform container;
    [SerializeField] private Text headerText;

    [SerializeField] private Image bonusImage;
    [SerializeField] private GameObject bonusGO;
    [SerializeField] private GameObject bonusReadyTextGO;
    [SerializeField] private GameObject bonusNotReadyTextGO;
    [SerializeField] private Text bonusTimerText;
    [SerializeField] private Button bonusButton;
    
    [SerializeField] private GameObject oneTimeOfferPrefab;
    [SerializeField] private GameObject buyPrefab;
    [SerializeField] private GameObject exchangePrefab;
    [SerializeField] private GameObject delimeterPrefab;

    /// <summary>
    /// Non-null only while a countdown is running; UpdateTimer sets it back to null when the
    /// countdown ends.
    /// </summary>
    private Timer bonusTimer;
    /// <summary>
    /// Null until the first ClearContainer call, so InstantiatePrefab depends on ClearContainer
    /// having run first.
    /// </summary>
    private List<GameObject> instantiatedOfferGOs;

    /// <summary>
    /// Previous items are cleared first so that initializing the same popup again does not stack
    /// offers. The header text changes only for GOLD; other types keep the prefab text.
    /// </summary>
    protected override void InitItems(LowBalanceView view)
    {
        ClearContainer();
        InitCloseButton();

        if (view.popupType == SHOP_TYPE.GOLD)
        {
            headerText.text = "НЕДОСТАТОЧНО ЗОЛОТА";
        }

        // The view's offerPercent is passed to every item, but only one-time offer rows use it.
        InitItems(view.items, view.offerPercent);
        InitBonusBlock(view);
    }

    private void Update()
    {
        UpdateTimer();
    }

    void ClearContainer()
    {
        if (instantiatedOfferGOs != null)
        {
            foreach (var go in instantiatedOfferGOs)
            {
                Destroy(go);
            }
        }

        // A fresh list replaces the old one after its objects are destroyed, so references to
        // destroyed objects are not kept.
        instantiatedOfferGOs = new List<GameObject>();
    }

    void InitItems(List<ShopItemResponse> items, int salePercent)
    {
        int itemsCount = items.Count;
        // Delimiters go only between rows: three items give row, delimiter, row, delimiter, row,
        // and an empty list adds nothing.
        for (int i = 0; i < itemsCount; i++)
        {
            InitSingleItem(items[i], salePercent);
            if (i < itemsCount - 1)
            {
                AddDelimeter();
            }
        }
    }

    void InitSingleItem(ShopItemResponse response, int salePercent)
    {
        // A product id with saleOldItemsCount above zero makes a one-time offer row, a product id
        // alone makes a currency purchase row, and an empty id makes an exchange row. productId
        // must not be null.
        if (response.productId.Length > 0)
        {
            if (response.saleOldItemsCount > 0)
            {
                InitOneTimeOfferBlock(response, salePercent);
            }
            else
            {
                InitBuyCurrencyBlock(response);
            }
        }
        else
        {
            InitExchangeBlock(response);
        }
    }

    void InitBuyCurrencyBlock(ShopItemResponse response)
    {
        var script = InstantiateItemPrefab(buyPrefab);
        script.InitBuyCurrencyBlock(response, parentButton.gameObject);
    }

    void InitExchangeBlock(ShopItemResponse response)
    {
        var script = InstantiateItemPrefab(exchangePrefab);
        script.InitExchangeBlock(response, parentButton.gameObject);
    }

    void InitOneTimeOfferBlock(ShopItemResponse response, int salePercent)
    {
        var script = InstantiateItemPrefab(oneTimeOfferPrefab);
        script.InitOneTimeOfferBlock(response, salePercent, parentButton.gameObject);
    }

    void InitBonusBlock(LowBalanceView view)
    {
        InitBonusButton();

        // Interactable follows the view's availability even when the block ends up hidden.
        bonusButton.interactable = view.bonusAvailable;

        // The bonus block shows only for DOLLARS popups and only outside the slot mini game scene.
        // SetAsLastSibling moves it after all its siblings in its parent.
        if (!SCENE.SLOT_MINI_GAME.CheckActive() && view.popupType == SHOP_TYPE.DOLLARS)
        {
            bonusGO.SetActive(true);
            bonusGO.transform.SetAsLastSibling();
        }
        else
        {
            bonusGO.SetActive(false);
        }

        // With a positive timer the block starts in the not-ready state. With zero or less, the
        // visibility of the button and texts is left as it already was.
        if (view.bonusTimer > 0)
        {
            bonusButton.gameObject.SetActive(false);
            bonusReadyTextGO.SetActive(false);
            bonusNotReadyTextGO.SetActive(true);
            bonusTimerText.gameObject.SetActive(true);
            bonusTimer = new Timer(view.bonusTimer);
        }
    }

    void InitBonusButton()
    {
        bonusButton.onClick.RemoveAllListeners();
        // The popup is closed before the mini game scene is loaded.
        bonusButton.onClick.AddListener(() =>
        {
            ClosePopup();
            SCENE.SLOT_MINI_GAME.Load(null);
        });
    }

    void AddDelimeter()
    {
        InstantiatePrefab(delimeterPrefab);
    }

    LowBalancePopupItemScript InstantiateItemPrefab(GameObject prefab)
    {
        return InstantiatePrefab(prefab).GetComponent<LowBalancePopupItemScript>();
    }

    GameObject InstantiatePrefab(GameObject prefab)
    {
        // Each object is parented to container and recorded, so ClearContainer removes it on the
        // next InitItems.
        GameObject go = Instantiate(prefab, container);
        instantiatedOfferGOs.Add(go);
        return go;
    }

    void UpdateTimer()
    {
        if (bonusTimer != null)
        {
            // While OnUpdate returns true the timer text is refreshed each frame. On false the
            // block switches to ready and the timer is dropped, so this switch runs once.
            if (bonusTimer.OnUpdate())
            {
                bonusTimerText.text = bonusTimer.timerText;
            }
            else
            {
                bonusButton.gameObject.SetActive(true);
                bonusReadyTextGO.SetActive(true);
                bonusNotReadyTextGO.SetActive(false);
                bonusTimerText.gameObject.SetActive(false);
                bonusTimer = null;
            }
        }
    }

    void InitCloseButton()
    {
        // Listeners are cleared before adding, so repeated InitItems calls leave one close handler
        // per button.
        parentButton.onClick.RemoveAllListeners();
        parentButton.onClick.AddListener(() =>
        {
            ClosePopup();
        });

        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            ClosePopup();
        });
    }
}
