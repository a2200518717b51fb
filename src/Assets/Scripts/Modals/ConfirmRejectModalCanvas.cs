/*
 * Base for yes/no modals. Start wires both buttons and plays the opening sound. Confirm plays a
 * click, runs the overridable ConfirmAction and then destroys the modal's GameObject; reject only
 * clicks and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ConfirmRejectModalCanvas : MonoBehaviour {
    [SerializeField] protected Button confirmButton;
    [SerializeField] protected Button rejectButton;

	protected void Start () {
        confirmButton.onClick.AddListener(ConfirmButtonClicked);
        rejectButton.onClick.AddListener(RejectButtonClicked);
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);
    }

    protected void ConfirmButtonClicked()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        ConfirmAction();
        Close();
    }

    protected void RejectButtonClicked()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
        Close();
    }

    protected void Close()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Empty by default, so a subclass that does not override it gets a confirm button that only
    /// closes the modal.
    /// </summary>
    public virtual void ConfirmAction() { }
}
