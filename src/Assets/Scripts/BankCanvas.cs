/*
 * Runs the bank screen that sells gold packs, swaps in discounted pack views while the
 * startSellOut discount is active, and credits gold after validated store purchases. BuyGold hands
 * a product to PurchasesController. The EventAggregator subscription made in Awake delivers
 * successful validations to ResultOfPurchasing, which adds gold, reports analytics and closes the
 * discount. OnEnable and OnDisable adjust the player info panel, and CheckDiscount creates, shows
 * or destroys the discount views while hiding or restoring the usual ones.
 */
namespace Tapitalist {
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class BankCanvas : MonoBehaviour {

        [SerializeField]
        private PlayerInfoBehaviour panelScript;
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private List<GameObject> usualObjects;
        //0 - header; from 1 to 5 - BankPurchases
        [SerializeField]
        private List<Transform> spawnParents;
        /// <summary>
        /// Null until discount views are created; it then holds one object per spawnParents entry.
        /// </summary>
        private List<GameObject> discountObjects;
        [SerializeField]
        private List<Text> purchaseLabels;
        private List<System.Tuple<int, int>> price = new List<System.Tuple<int, int>>();
        private Subscription purchaseSub;

        /// <summary>
        /// Base gold per pack; GetGoldAmount maps BankPurchases to these values, and
        /// ResultOfPurchasing doubles them under the discount.
        /// </summary>
        private const int GOLD_MINI_VALUE = 70;
        private const int GOLD_SMALL_VALUE = 360;
        private const int GOLD_MEDIUM_VALUE = 750;
        private const int GOLD_BIG_VALUE = 3500;
        private const int GOLD_MAX_VALUE = 9500;

        private void Awake() {
            backButton.onClick.AddListener(BackButtonClicked);
            
            // Kept so OnDestroy can unsubscribe.
            purchaseSub = EventAggregator.SuccessfullValidationProduct.Subscribe((PurchaseData buyProduct) => { ResultOfPurchasing(buyProduct); });
        }

        private void OnDestroy() {
            purchaseSub.Unsubscribe();
            Discount.discountEvent -= CheckDiscount;
        }

		/// <summary>
		/// The panel is shown, then hidden again in the Event_1 scene. When HomeManager exists,
		/// footer buttons are hidden and the panel's raycaster is disabled so it takes no clicks.
		/// </summary>
		private void OnEnable() {
			if (panelScript.gameObject != null) {
				panelScript.SetActiveness(true, true);
			}
			if (CurrentScene.sceneType == SceneType.Event_1) {
				panelScript.SetActiveness(false);
			}
			if (HomeManager.Instance != null) {
                panelScript.ShowFooterButtons(false);
				panelScript.GetComponent<GraphicRaycaster>().enabled = false;
			} else {
                panelScript.ShowFooterButtons(true);
                panelScript.GetComponent<GraphicRaycaster>().enabled = true;
            }
            // Label i shows pack (BankPurchases)i, e.g. i = 2 is goldMeduim with 750; an index
            // past goldLarge gets 0 from GetGoldAmount.
            for (int i = 0; i < purchaseLabels.Count; i++) {
                purchaseLabels[i].text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("bankGoldDiscount"), GetGoldAmount((BankPurchases)i));
            }

            CheckDiscount(Discount.DiscountType.startSellOut, false);
        }

        /// <summary>
        /// The state is read from DiscountController's entry for discountType, not from the
        /// isActive argument.
        /// </summary>
        private void CheckDiscount(Discount.DiscountType discountType, bool isActive) {
            if (DiscountController.instance.discountDict[discountType].isActive) {
                if(discountObjects == null) {
                    discountObjects = new List<GameObject>();
                    for (int i = 0; i < spawnParents.Count; i++) {
                        // Parent 0 gets the header; the others are offset by one, so
                        // spawnParents[1] maps to goldMini and spawnParents[5] to goldLarge.
                        if (i == 0) {
                            discountObjects.Add(Instantiate(Resources.Load<GameObject>("Discounts/discountHeader"), spawnParents[i]));
                        } else {
                            discountObjects.Add(Instantiate(Resources.Load<GameObject>("Discounts/discountObject1"), spawnParents[i]));
                            discountObjects[discountObjects.Count - 1].GetComponent<DiscountObjectBehaviour>().SetUp((BankPurchases)i - 1, 2);
                        }
                    }

                    // Removing the handler before adding it keeps a single subscription to the
                    // discount event.
                    Discount.discountEvent -= CheckDiscount;
                    Discount.discountEvent += CheckDiscount;
                } else {
                    for (int i = 0; i < discountObjects.Count; i++) {
                        discountObjects[i].SetActive(true);
                    }
                }
                for (int i = 0; i < usualObjects.Count; i++) {
                    usualObjects[i].SetActive(false);
                }
            } else {
                if (discountObjects != null) {
                    for (int i = 0; i < discountObjects.Count; i++) {
                        Destroy(discountObjects[i]);
                    }
                    discountObjects = null;
                } else {
                    // Returns early when no discount views exist, leaving the usual objects as
                    // they are.
                    return;
                }
                for (int i = 0; i < usualObjects.Count; i++) {
                    usualObjects[i].SetActive(true);
                }
            }
        }

        /// <summary>
        /// Restores the raycaster that OnEnable may have disabled.
        /// </summary>
        private void OnDisable() {
            if (panelScript.gameObject != null) {
                panelScript.SetActiveness(false, true);
                panelScript.GetComponent<GraphicRaycaster>().enabled = true;
            }
        }
		
		private void BackButtonClicked() {
			GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
			if (HomeManager.Instance != null) {
				HomeManager.Instance.LoadHomeLocation();
			} else {
                GameLoader.Instance.PopScreen();
			}
		}

        /// <summary>
        /// No gold is added here; it arrives through ResultOfPurchasing once validation succeeds.
        /// </summary>
        public void BuyGold(UnityEngine.Purchasing.Product product) {
            Dictionary<string, string> eventParameters = new Dictionary<string, string>();
            PurchasesController.ValidatePurchase(product, PurchaseData.PurchasePlace.BankGold);
        }

        /// <summary>
        /// Ignores purchases made elsewhere. Example: with the discount active, a 360-gold pack
        /// adds 720. An unmatched product id adds nothing, but the sound and analytics still run.
        /// </summary>
        private void ResultOfPurchasing(PurchaseData purchaseData) {
            if (purchaseData == null || purchaseData.purchasePlace != PurchaseData.PurchasePlace.BankGold) {
                return;
            }
            int discount = 1;
            if (DiscountController.instance.discountDict[Discount.DiscountType.startSellOut].isActive) discount = 2;

            switch (purchaseData.product.definition.id) {
                case "ru.torvibex.fingame.gold50":
                    GameLoader.Instance.player.Gold += GOLD_MINI_VALUE * discount;
                    break;
                case "ru.torvibex.fingame.gold360":
                    GameLoader.Instance.player.Gold += GOLD_SMALL_VALUE * discount;
                    break;
                case "ru.torvibex.fingame.gold1500":
                    GameLoader.Instance.player.Gold += GOLD_MEDIUM_VALUE * discount;
                    break;
                case "ru.torvibex.fingame.gold2700":
                    GameLoader.Instance.player.Gold += GOLD_BIG_VALUE * discount;
                    break;
                case "ru.torvibex.fingame.gold7500":
                    GameLoader.Instance.player.Gold += GOLD_MAX_VALUE * discount;
                    break;
            }
            GameResources.Instance.PlaySound(GameResources.SoundsType.GoldAdded);
            GameAnalytics.Instance.SendPayerInfo(GameLoader.Instance.player.CurrentPlayerLevel);
            // A discounted purchase is reported under the discount's name and then closes the
            // discount, so only the first purchase is doubled.
            if (discount == 1) {
                GameAnalytics.Instance.SendPurchaseGoldEvent(purchaseData.product.definition.id, "none", (float)purchaseData.product.metadata.localizedPrice, purchaseData.product.metadata.isoCurrencyCode);
            } else {
                GameAnalytics.Instance.SendPurchaseGoldEvent(purchaseData.product.definition.id, Discount.DiscountType.startSellOut.ToString(), (float)purchaseData.product.metadata.localizedPrice, purchaseData.product.metadata.isoCurrencyCode);
                DiscountController.instance.discountDict[Discount.DiscountType.startSellOut].CloseDiscount();
            }
        }

        /// <summary>
        /// Returns undiscounted amounts, or 0 for a value outside the enum.
        /// </summary>
        public static int GetGoldAmount(BankPurchases currentBankPurchase) {
            switch (currentBankPurchase) {
                case BankPurchases.goldMini:
                    return GOLD_MINI_VALUE;
                case BankPurchases.goldSmall:
                    return GOLD_SMALL_VALUE;
                case BankPurchases.goldMeduim:
                    return GOLD_MEDIUM_VALUE;
                case BankPurchases.goldBig:
                    return GOLD_BIG_VALUE;
                case BankPurchases.goldLarge:
                    return GOLD_MAX_VALUE;
            }
            return 0;
        }

        /// <summary>
        /// The order matches purchaseLabels and spawnParents[1..5].
        /// </summary>
        public enum BankPurchases {
            goldMini = 0, goldSmall, goldMeduim, goldBig, goldLarge,
        }

    }
}
