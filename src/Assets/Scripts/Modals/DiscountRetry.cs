/*
 * Two-button modal that destroys its own GameObject either way. Close plays a click sound first.
 * The bank button pushes the Bank screen before destroying the modal and plays no sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

public class DiscountRetry : MonoBehaviour
{
    [SerializeField]
    Button closeButton;
    [SerializeField]
    Button proceedToBankButton;

    void Start()
    {
        closeButton.onClick.AddListener(CloseButtonClicked);
        proceedToBankButton.onClick.AddListener(ProceedToBankButtonClicked);
    }

    void CloseButtonClicked()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        Destroy(gameObject);
    }

    void ProceedToBankButtonClicked()
    {
        GameLoader.Instance.PushScreen((int)ScreenName.Bank);
        Destroy(gameObject);
    }
}
