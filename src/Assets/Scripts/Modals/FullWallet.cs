/*
 * Shows the full-wallet modal for the business the game loader currently signals, naming it in the
 * bubble text, and lets the player close the modal or travel to that business's location. Both
 * paths end in Close, which plays the modal-closed sound only when the player did not choose to
 * visit.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Tapitalist;

public class FullWallet : MonoBehaviour
{
    [SerializeField]
    Button closeButton;
    [SerializeField]
    Button visitButton;
    [SerializeField]
    Text bubbleText;

    /// <summary>
    /// Captured on enable so that VisitLocation loads the level of the business that was shown.
    /// </summary>
    Business business;
    bool _playSound = true;

    void Awake()
    {
        closeButton.onClick.AddListener(Close);
        visitButton.onClick.AddListener(VisitLocation);
    }

    void OnEnable()
    {
        _playSound = true;
        transform.position = new Vector3(0f, Camera.main.transform.position.y, 10f);
        business = Tapitalist.GameLoader.Instance.currentBusinessSignal;
        // The name key is "business" plus the business name, so a business named Oil uses
        // "businessOil".
        bubbleText.text = string.Format(LanguageManager.Instance.GetTextValue("fullWallet_Text"),
            LanguageManager.Instance.GetTextValue("business" + business.name));
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);
    }

    void Close()
    {
        if (_playSound)
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
        }
        GameLoader.Instance.CloseModal();
    }

    void VisitLocation()
    {
        // Cleared first so Close skips the modal-closed sound and only the click plays.
        _playSound = false;
        GameLoader.Instance.LoadLocation(business.gameLevel);
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        Close();
    }
}
