/*
 * Runs the main menu bar. In Start, each navigation button gets a listener that plays the click
 * sound and pushes its screen through GameLoader. OnEnable runs every time the menu appears; it
 * works out again which buttons are unlocked from tutorial, Zero and business progress, and blocks
 * input during some tutorial steps. The Facebook button, the promo panel and the promo button are
 * set up once in Start and again whenever FacebookConnetion raises loggedIn.
 * ChangeButtonInteractible is where a button's lock state and its label colour are kept in step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tapitalist
{
    public sealed class MenuCanvas : MonoBehaviour
    {
        /// <summary>
        /// Label colour for locked buttons: white with alpha 198 of 255, so the text looks faded
        /// next to the fully white unlocked labels.
        /// </summary>
        private static Color32 _transpColorText = new Color32(255, 255, 255, 198);

        [SerializeField] private PlayerInfoBehaviour panelScript;
        [SerializeField] private Button bankButton;
        [SerializeField] private Button marketButton;
        [SerializeField] private Button managersButton;
        [SerializeField] private Button zeroButton;
        [SerializeField] private Button homeButton;
        [SerializeField] private Button settingsButton;
        [SerializeField] private Button facebookButton;
        [SerializeField] private FacebookPromoBehaviour promoScript;
        [Header("Promo Fidget Miller")]
        [SerializeField] private Button fidgeMillerBtn;
        [SerializeField] private Sprite fidgetMillerRu;
        [SerializeField] private Sprite fidgetMillerEn;        

        private void Start()
        {
            bankButton.onClick.AddListener(() =>
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                GameLoader.Instance.PushScreen((int)ScreenName.Bank);
            });

            marketButton.onClick.AddListener(() =>
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                GameLoader.Instance.PushScreen((int)ScreenName.Market);
            });

            managersButton.onClick.AddListener(() =>
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                GameLoader.Instance.PushScreen((int)ScreenName.Managers);
            });

            zeroButton.onClick.AddListener(() =>
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                GameLoader.Instance.PushScreen((int)ScreenName.Zero);
            });

            // A second listener on the same button, so one click plays the sound, pushes the Zero
            // screen and then raises the Zero notification with false, in the order they were
            // added.
            zeroButton.onClick.AddListener(() =>
            {
                ZeroNotifications.instance.RaiseNotification(false);
            });

            homeButton.onClick.AddListener(() =>
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                GameLoader.Instance.PushScreen((int)ScreenName.HomeLocation);
            });

            settingsButton.onClick.AddListener(() =>
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                GameLoader.Instance.PushScreen((int)ScreenName.Settings);
            });

            // Subscribes first and then applies the current login state at once, so the buttons
            // are right even if login finished before this Start ran.
            FacebookConnetion.Instance.loggedIn += SetUpFacebookBtn;
            SetUpFacebookBtn(FacebookConnetion.Instance.isLogged);
        }

        void OnEnable()
        {
            // Tutorial steps are compared by enum order, so any step at or after
            // TeachToHireManager_1 unlocks the market. Any Zero progress above step 0 unlocks it
            // as well.
            if (TutorialManager.Instance.Step >= TutorialManager.TutorialStep.TeachToHireManager_1 ||
                Zero.Instance.step > 0)
            {
                ChangeButtonInteractible(marketButton, true);
            }
            else
            {
                ChangeButtonInteractible(marketButton, false);
            }

            if (ManagerNotifications.instance.CheckManagersAvailability())
            {
                ChangeButtonInteractible(managersButton, true);
            }
            else
            {
                ChangeButtonInteractible(managersButton, false);
            }

            // The Zero button needs both at least 2 activated businesses on gameLevels[1] and a
            // tutorial step at or past TeachToResetGameProgress_1, or else any Zero progress. For
            // example, 1 business at a late tutorial step still leaves it locked unless
            // Zero.Instance.step is above 0.
            if ((GameLoader.Instance.gameLevels[1].ActivatedBusinesses >= 2 &&
                 TutorialManager.Instance.Step >= TutorialManager.TutorialStep.TeachToResetGameProgress_1) ||
                Zero.Instance.step > 0)
            {
                ChangeButtonInteractible(zeroButton, true);
            }
            else
            {
                ChangeButtonInteractible(zeroButton, false);
            }

            // The language sprite is refreshed only while the promo button is shown, because the
            // language may have changed while the menu was hidden.
            if (fidgeMillerBtn.gameObject.activeInHierarchy)
                SwitchFidgetMillerLang();

            panelScript.SetActiveness(true, true);

            // For the manager and reset tutorial steps the tutorial is started and the
            // GraphicRaycaster is turned off, so taps on the menu cannot reach its buttons while
            // it plays. Every other step turns the raycaster back on.
            switch (TutorialManager.Instance.Step)
            {
                case TutorialManager.TutorialStep.TeachToHireManager_1:
                    TutorialManager.Instance.PlayManagerTutorial();
                    GetComponent<GraphicRaycaster>().enabled = false;
                    break;
                case TutorialManager.TutorialStep.TeachToHireManager_2:
                    TutorialManager.Instance.PlayManagerTutorial();
                    GetComponent<GraphicRaycaster>().enabled = false;
                    break;
                case TutorialManager.TutorialStep.TeachToResetGameProgress_2:
                    TutorialManager.Instance.PlayZeroTutorial();
                    GetComponent<GraphicRaycaster>().enabled = false;
                    break;
                default:
                    GetComponent<GraphicRaycaster>().enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Uses the first Text found among the button's children as its label, so each of these
        /// buttons is expected to have one.
        /// </summary>
        private void ChangeButtonInteractible(Button button, bool interactible)
        {
            if (interactible)
            {
                button.interactable = true;
                button.GetComponentInChildren<Text>().color = Color.white;
            }
            else
            {
                button.interactable = false;
                button.GetComponentInChildren<Text>().color = _transpColorText;
            }
        }

        /// <summary>
        /// When logged in, the Facebook button's listeners are left as they are, the promo panel is
        /// hidden and the promo button is shown.
        /// </summary>
        private void SetUpFacebookBtn(bool isLogged)
        {
            if (isLogged)
            {
                    promoScript.gameObject.SetActive(false);
                    SetUpFidgetMillerBtn(true);
                return;
            }
            
            // Listeners are cleared before the login call is added, because loggedIn can call this
            // method many times and would otherwise stack duplicate logins.
            facebookButton.onClick.RemoveAllListeners();
            facebookButton.onClick.AddListener(() =>
            {
                GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
                FacebookConnetion.Instance.CallFBLogin();
            });
            // While the login gift has not been received, the promo panel is shown with its text
            // and the promo button is hidden. Once the gift is received, the two swap.
            if (!FacebookConnetion.Instance.IsGiftRecieved())
            {
                    promoScript.gameObject.SetActive(true);
                    promoScript.SetText();
                    SetUpFidgetMillerBtn(false);
            }
            else
            {
                    SetUpFidgetMillerBtn(true);
                    promoScript.gameObject.SetActive(false);
            }
        }

        private void SetUpFidgetMillerBtn(bool activate)
        {
            if (activate)
            {
                fidgeMillerBtn.gameObject.SetActive(true);
                SwitchFidgetMillerLang();
                // Clearing before adding keeps exactly one listener, even though this runs on
                // every login-state change.
                fidgeMillerBtn.onClick.RemoveAllListeners();
                fidgeMillerBtn.onClick.AddListener(GoToFidgetMillerPage);               
            } 
            else 
                fidgeMillerBtn.gameObject.SetActive(false);
        }

        private void SwitchFidgetMillerLang()
        {
            // Only the codes "ru" and "en" change the sprite. Any other language keeps whatever
            // sprite the image already has.
            switch(LocalizationController.GetCurrentLanguageCode())
            {
                case "ru":
                    fidgeMillerBtn.GetComponent<Image>().sprite = fidgetMillerRu;
                    break;
                case "en":
                    fidgeMillerBtn.GetComponent<Image>().sprite = fidgetMillerEn;
                    break;
            }
        }

        /// <summary>
        /// Hands a store link to Application.OpenURL, and the platform chooses what opens it.
        /// </summary>
        private void GoToFidgetMillerPage()
        {
            Application.OpenURL("market://details?id=ru.torvibex.fidgetfarming");
        }

        void OnDisable()
        {
            // Undoes the SetActiveness(true, true) call made in OnEnable whenever the menu is
            // hidden.
            panelScript.SetActiveness(false, true);
        }
    }
}
