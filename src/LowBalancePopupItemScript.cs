/*
 * Fills one offer row of the low-balance popup and wires its buy button. The parent popup calls
 * one of three init methods per row: store-bought currency, an in-game exchange priced in another
 * currency, or a discounted one-time offer that also shows the old amount and a sale arrow. Store
 * rows take their button label from IAPManager, while exchange rows show the price count. Every
 * row ends in the same click handler, which closes the popup, starts the purchase and then
 * requests lobby data.
 */
using Boomlagoon.JSON;
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LowBalancePopupItemScript : MonoBehaviour
{
    [SerializeField] private Image pileImage;
    [SerializeField] private Image saleArrowImage;
    [SerializeField] private Image currencyImage;
    [SerializeField] private Text currencyCountText;
    [SerializeField] private Text currencyOldCountText;
    [SerializeField] private Button buyButton;

    [SerializeField] private Sprite goldPile;
    [SerializeField] private List<Sprite> arrowSprites;

    public void InitBuyCurrencyBlock(ShopItemResponse response, GameObject parent)
    {
        currencyCountText.text = Utils.ShortenLargeNumber(response.count.ToString(), Utils.SHORTEN_NUMBER_FORMAT.WITHOUT_FORMAT);

        // A new ComponentSpriteScript is added on each call and handed to SpritesManager as the
        // target for the icon at the response's currency URL.
        var spriteComponent = currencyImage.gameObject.AddComponent<ComponentSpriteScript>();
        SpritesManager.Instance.GetSprite(response.currencyItemUrl, spriteComponent);

        // Only GOLD swaps the pile picture; other shop types keep the sprite from the prefab.
        if (response.shopType == SHOP_TYPE.GOLD)
        {
            pileImage.sprite = goldPile;
        }

        InitPriceFromMarket(response.productId);
        InitOnClickListener(response, parent);
    }

    public void InitExchangeBlock(ShopItemResponse response, GameObject parent)
    {
        currencyCountText.text = Utils.ShortenLargeNumber(response.count.ToString(), Utils.SHORTEN_NUMBER_FORMAT.WITHOUT_FORMAT);
        // Exchange rows have no store product, so the label is the in-game price count rather than
        // a store price.
        buyButton.GetComponentInChildren<Text>().text = response.price.count.ToString();
        InitOnClickListener(response, parent);
    }

    public void InitOneTimeOfferBlock(ShopItemResponse response, int salePercent, GameObject parent)
    {
        currencyCountText.text = Utils.ShortenLargeNumber(response.count.ToString(), Utils.SHORTEN_NUMBER_FORMAT.WITHOUT_FORMAT);
        currencyOldCountText.text = Utils.ShortenLargeNumber(response.saleOldItemsCount.ToString(), Utils.SHORTEN_NUMBER_FORMAT.WITHOUT_FORMAT);

        // Only exact percentages map to arrows: 25, 50, 75 and 100 pick arrowSprites entries 0 to
        // 3, so arrowSprites needs four entries. Any other value, such as 30, hides the arrow
        // instead.
        switch (salePercent)
        {
            case 25:
                saleArrowImage.sprite = arrowSprites[0];
                break;
            case 50:
                saleArrowImage.sprite = arrowSprites[1];
                break;
            case 75:
                saleArrowImage.sprite = arrowSprites[2];
                break;
            case 100:
                saleArrowImage.sprite = arrowSprites[3];
                break;
            default:
                saleArrowImage.gameObject.SetActive(false);
                break;
        }

        var spriteComponent = currencyImage.gameObject.AddComponent<ComponentSpriteScript>();
        SpritesManager.Instance.GetSprite(response.currencyItemUrl, spriteComponent);

        if (response.shopType == SHOP_TYPE.GOLD)
        {
            pileImage.sprite = goldPile;
        }

        InitPriceFromMarket(response.productId);
        InitOnClickListener(response, parent);
    }

    private void InitPriceFromMarket(string productId)
    {
        var product = IAPManager.Instance.GetProduct(productId);
        // If the store returns no product for this id, the button keeps whatever label it already
        // had.
        if (product != null)
        {
            buyButton.GetComponentInChildren<Text>().text = product.GetPriceWithCurrency();
        }
    }

    void InitOnClickListener(ShopItemResponse response, GameObject parent)
    {
        // Clearing first keeps a reinitialised row from firing several purchases per tap.
        buyButton.onClick.RemoveAllListeners();
        buyButton.onClick.AddListener(() =>
        {
            // The button is disabled and the popup destroyed before buying, so a second tap cannot
            // start another purchase. OnBuyItem then requests lobby data right after BuyItem
            // returns.
            buyButton.interactable = false;
            ClosePopup(parent);
            BuyItem(response.id, response.productId, response.shopType);
            OnBuyItem();
        });
    }

    private void ClosePopup(GameObject parent)
    {
		PopupManager.instance.DestroyPopup();
    }

    void BuyItem(int itemId, string productId, SHOP_TYPE shopType)
    {
        // With an id of -1 no purchase is started. A non-empty productId routes to the store
        // purchase and logs a try-buy stat; an empty one buys through ShopBuffer with the given
        // shop type. productId must not be null, since its Length is read.
        if (itemId != -1)
        {
            if (productId.Length > 0)
            {
                UsersBuffer.SendStatUserAction(STAT_ACTION.TRY_BUY_GOLD);
                IAPManager.Instance.BuyProductID(productId);
            }
            else
            {
                ShopBuffer.BuyItem(itemId, shopType);
            }
        }
    }

    private void OnBuyItem()
    {
        LobbyBuffer.GetLobbyData();
    }
}
