/*
 * Final-level window with two buttons: one closes it and reloads the location currently in focus,
 * the other closes it and pushes the Zero screen. Both disable the camera's TouchCamera component.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

public class LastLevel : MonoBehaviour 
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button zeroButton;
    [SerializeField] Animation[] animations;

    private void Start()
    {
        closeButton.onClick.AddListener(CloseWindow);
        zeroButton.onClick.AddListener(ZeroClicked);
    }

    private void OnEnable()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Greeting);
    }

    private void CloseWindow()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
        Camera.main.GetComponent<TouchCamera>().enabled = false;
        GameLoader.Instance.CloseModal();
        // The reload runs after the modal is closed and uses the loader's current focus.
        GameLoader.Instance.LoadLocation(GameLoader.Instance.currentLocationFocus);
    }

    private void ZeroClicked()
    {
        GameLoader.Instance.CloseModal();
        GameLoader.Instance.PushScreen((int)ScreenName.Zero);
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        Camera.main.GetComponent<TouchCamera>().enabled = false;
    }
}
