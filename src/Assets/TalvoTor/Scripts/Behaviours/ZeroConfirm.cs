/*
 * Confirmation modal for resetting Zero in exchange for gold. Each opening clears the confirm
 * buttons, shows only the gold button and disables the "ZeroCanvas" raycaster so the screen behind
 * ignores taps; Close turns it back on. The gold button credits the reward, then resets Zero
 * behind a splash screen and shows a congratulation modal.
 */
using System.Collections;
using Tapitalist;
using UnityEngine;
using UnityEngine.UI;

public class ZeroConfirm : MonoBehaviour
{
    [SerializeField] private Text headerText;
    [SerializeField] private Button closeButton;
    [SerializeField] private Button confirmButton;
    [SerializeField] private Button confirmGoldButton;
    [SerializeField] private Text goldButtonText;

    void Awake()
    {
        closeButton.onClick.AddListener(() =>
        {
            GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
            this.Close();
        });
    }

    private void OnEnable()
    {
        // Clearing first keeps repeated openings from piling listeners onto the same buttons.
        confirmButton.onClick.RemoveAllListeners();
        confirmGoldButton.onClick.RemoveAllListeners();
        confirmGoldButton.gameObject.SetActive(true);
        confirmButton.gameObject.SetActive(false);
        confirmGoldButton.onClick.AddListener(GoldButton);
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);
        GameObject.Find("ZeroCanvas").GetComponent<GraphicRaycaster>().enabled = false;
    }

    private void Confirm()
    {
        StartCoroutine(ResetRoutine());
    }

    private IEnumerator ResetRoutine()
    {
        GameLoader.Instance.ShowSplashscreen(true);
        // Two frame waits let the splash screen appear before Zero.Instance.Reset() runs.
        yield return null;
        yield return null;
        Zero.Instance.Reset();
        GameLoader.Instance.scenesArray[(int)ScreenName.Zero].SetActive(false);
        GameLoader.Instance.CloseModal();
        GameLoader.Instance.ClearScreenStack();
        GameLoader.Instance.ShowSplashscreen(false);
        GameLoader.Instance.ShowModal(ModalName.ZeroCongratulations);
    }

    private void Close()
    {
        GameObject.Find("ZeroCanvas").GetComponent<GraphicRaycaster>().enabled = true;
        GameLoader.Instance.CloseModal();
        // Closing also hides the whole UICanvas, not only this modal.
        UICanvas.Instance.gameObject.SetActive(false);
    }
    
    private void GoldButton()
    {
        // The reward is read and credited before Confirm starts the reset.
        GameLoader.Instance.player.Gold += (int)Zero.Instance.ZeroReward;
        Confirm();
    }
}
