/*
 * Shows a discounted in-app offer picked by SellOutController and grants its rewards once the
 * purchase is validated. OnEnable copies the current offer into the buy button and the texts.
 * ProductInfoRecieved fills in the store price and a pre-discount price derived from it. A
 * purchase goes from the IAPButton to PurchasesController validation and comes back through the
 * SuccessfullValidationProduct event, where ResultOfPurchasing adds gold and boosters and notifies
 * the controller. The subscriptions taken in Awake last across enable and disable cycles and are
 * released in OnDestroy. SellOutEvent holds one offer's data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using SmartLocalization;

public class SellOutModal : MonoBehaviour
{
	public enum BoosterType
	{
		doubleAccelerate,
		threeHundreds
	}

	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private IAPButton buyBtn;

	[SerializeField]
	private Text mainText;

	[SerializeField]
	private Text boosterCount;

	[SerializeField]
	private Image boosterImage;

	[SerializeField]
	private List<Sprite> boosterImageList;

	[SerializeField]
	private GameObject bgBooster;

	[SerializeField]
	private Text goldCountText;

	[SerializeField]
	private Text buyBtnText;

	[SerializeField]
	private Text discountText;

	[SerializeField]
	private Text oldPriceText;

	private IEnumerator productRoutine;
	private SellOutController.TypesOfSellOut currentSellOut;
	private Subscription purchaseSub;

	void Awake()
	{
		closeButton.onClick.AddListener(CloseButtonClosed);

		// Clearing runtime listeners first leaves PurchaseCompleted as the only code-added
		// handler, so a single purchase is not sent for validation twice.
		buyBtn.onPurchaseComplete.RemoveAllListeners();
		buyBtn.onPurchaseComplete.AddListener(PurchaseCompleted);

		// productInfo is a static event, so this handler stays attached across OnDisable and is
		// detached only in OnDestroy.
		CodelessIAPStoreListener.productInfo += ProductInfoRecieved;
		// This receives validation results from every purchase place, and ResultOfPurchasing drops
		// those not tagged with this modal.
		purchaseSub = EventAggregator.SuccessfullValidationProduct.Subscribe(buyProduct =>
		{
			ResultOfPurchasing(buyProduct);
		});
	}

	private void OnEnable()
	{
		// The offer is read again on each enable, so the same modal instance can show different
		// offers.
		currentSellOut = SellOutController.instance.currentSellOut;
		buyBtn.productId = SellOutController.EventList[currentSellOut].productID;
		discountText.text = string.Format(LanguageManager.Instance.GetTextValue("sellOutDiscount"), SellOutController.EventList[currentSellOut].discountRate);

		// Stops a routine left over from an earlier enable before starting a new one.
		if (productRoutine != null)
		{
			StopCoroutine(productRoutine);
			productRoutine = null;
		}

		productRoutine = WaitingForPriceRoutine();

		StartCoroutine(productRoutine);
		// Sprite index 1 is used for develop offers and index 0 for noWait offers; any other offer
		// type keeps whatever sprite was set before.
		if (currentSellOut == SellOutController.TypesOfSellOut.develop || currentSellOut == SellOutController.TypesOfSellOut.developLight)
		{
			boosterImage.sprite = boosterImageList[1];
		}
		else if (currentSellOut == SellOutController.TypesOfSellOut.noWait || currentSellOut == SellOutController.TypesOfSellOut.noWaitLight)
		{
			boosterImage.sprite = boosterImageList[0];
		}

		boosterCount.text = SellOutController.EventList[currentSellOut].boosterCount.ToString();
		goldCountText.text = SellOutController.EventList[currentSellOut].goldCount.ToString();

		switch (SellOutController.instance.currentSellOut)
		{
			case SellOutController.TypesOfSellOut.develop:
			case SellOutController.TypesOfSellOut.developLight:
				bgBooster.SetActive(true);
				SellOutController.instance.isDevelopEventShown = true;
				mainText.text = LanguageManager.Instance.GetTextValue("sellOutDevelop");
				break;
			case SellOutController.TypesOfSellOut.noWait:
			case SellOutController.TypesOfSellOut.noWaitLight:
				bgBooster.SetActive(false);
				mainText.text = LanguageManager.Instance.GetTextValue("sellOutNoWait");
				break;
		}
	}

	/// <summary>
	/// Waits three frames, then asks the store for the current offer's product every three seconds
	/// until the routine is stopped.
	/// </summary>
	private IEnumerator WaitingForPriceRoutine()
	{
		yield return null;
		yield return null;
		yield return null;
		while (true)
		{
			Product product = CodelessIAPStoreListener.Instance.GetProduct(SellOutController.EventList[currentSellOut].productID);
			yield return new WaitForSeconds(3.0f);
		}
	}

	private void ProductInfoRecieved(Product product)
	{
		// Casts each index from 0 to Count-1 to an offer type, so EventList needs one entry per
		// consecutive enum value. When the reported product matches an offer, that offer becomes
		// current and the price routine is stopped.
		for (int i = 0; i < SellOutController.EventList.Count; i++)
		{
			if (SellOutController.EventList[(SellOutController.TypesOfSellOut)i].productID == product.definition.id)
			{
				currentSellOut = (SellOutController.TypesOfSellOut)i;
				if (productRoutine != null)
				{
					StopCoroutine(productRoutine);
					productRoutine = null;
				}
			}
		}

		// Prices are written only after a matching product has stopped the routine, and never for
		// the none offer.
		if (productRoutine != null || currentSellOut == SellOutController.TypesOfSellOut.none) return;

		buyBtnText.text = string.Format(LanguageManager.Instance.GetTextValue("sellOutBuyBtnText"), product.metadata.localizedPrice);
		buyBtnText.text +=" " + product.metadata.isoCurrencyCode;
		// Rebuilds the undiscounted price from the sale price, after truncating the rate to an
		// integer. For example, a price of 3.00 at a 40 rate gives 3.00 / (100 - 40) * 100 = 5.0,
		// shown with one decimal and the currency code.
		oldPriceText.text = string.Format("{0:0.0}", product.metadata.localizedPrice / (100 - (int)SellOutController.EventList[currentSellOut].discountRate) * 100) + " " + product.metadata.isoCurrencyCode;
	}

	private void CloseButtonClosed()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);

		SellOutController.instance.SellOutClosed();
		Tapitalist.GameLoader.Instance.CloseModal();
	}

	private void PurchaseCompleted(Product product)
	{
		// No reward is granted here; rewards wait for the validation result tagged with this
		// modal's place.
		PurchasesController.ValidatePurchase(product, PurchaseData.PurchasePlace.sellOutModal);
	}

	private void ResultOfPurchasing(PurchaseData purchaseData)
	{
		if (purchaseData == null || purchaseData.purchasePlace != PurchaseData.PurchasePlace.sellOutModal)
		{
			return;
		}

		// Stays noWait when no offer's product ID matches the purchased product.
		SellOutController.TypesOfSellOut boughtSellOut = SellOutController.TypesOfSellOut.noWait;

		GameAnalytics.Instance.SendPurchaseGoldEvent(purchaseData.product.definition.id, "none", (float)purchaseData.product.metadata.localizedPrice, purchaseData.product.metadata.isoCurrencyCode);
		for (int i = 0; i < SellOutController.EventList.Count; i++)
		{
			if (SellOutController.EventList[(SellOutController.TypesOfSellOut)i].productID == purchaseData.product.definition.id)
			{
				boughtSellOut = (SellOutController.TypesOfSellOut)i;
				break;
			}
		}
		Tapitalist.GameLoader.Instance.player.Gold += SellOutController.EventList[boughtSellOut].goldCount;

		// The matched offer's booster type decides which booster counter grows by its booster
		// count.
		switch (SellOutController.EventList[boughtSellOut].boosterType)
		{
			case BoosterType.doubleAccelerate:
				Tapitalist.GameLoader.Instance.booster2X.Count += SellOutController.EventList[boughtSellOut].boosterCount;
				break;
			case BoosterType.threeHundreds:
				Tapitalist.GameLoader.Instance.booster300Percents.Count += SellOutController.EventList[boughtSellOut].boosterCount;
				break;
		}

		// The booster UI is refreshed only when a canvas instance exists.
		if (UICanvas.Instance != null)
		{
			UICanvas.Instance.InitializeBoosters();
			UICanvas.Instance.UpdateBoostersButtons();
		}
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		SellOutController.instance.SellOutPurchased();
		Tapitalist.GameLoader.Instance.CloseModal();
	}

	/// <summary>
	/// Only the price routine stops here; the store and purchase subscriptions remain until the
	/// object is destroyed.
	/// </summary>
	private void OnDisable()
	{
		if (productRoutine != null)
		{
			StopCoroutine(productRoutine);
			productRoutine = null;
		}
	}

	private void OnDestroy()
	{
		CodelessIAPStoreListener.productInfo -= ProductInfoRecieved;
		purchaseSub.Unsubscribe();
	}
}

public class SellOutEvent
{
	public int boosterCount;
	public int goldCount;
	public float discountRate;
	public SellOutModal.BoosterType boosterType;
	public string productID;

	public SellOutEvent(int boosterCount, int goldCount, float discountRate, SellOutModal.BoosterType boosterType, string productID)
	{
		this.boosterCount = boosterCount;
		this.goldCount = goldCount;
		this.discountRate = discountRate;
		this.boosterType = boosterType;
		this.productID = productID;
	}
}
