/*
 * Runs a confirm, cancel and remove panel whose buttons are shown, stacked and rewired by the kind
 * of stuff being edited. Initialize must run first: it finds the three child buttons by name,
 * records the background's starting size and hides the panel. ShowControlPanel then lays out the
 * buttons through SetButtonVisible and binds them to the building or tile script of
 * HomeManager.Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPanelBehaviour : MonoBehaviour
{
	private bool isInitialized;
	private GameObject thisObject;
	private Button confirmButton;
	private RectTransform confirmTransform;
	private Button cancelButton;
	private RectTransform cancelTransform;
	private Button removeButton;
	private RectTransform removeTransform;
	/// <summary>
	/// Vertical step between stacked buttons; dropping one button also shrinks the background by
	/// this much.
	/// </summary>
	private const float Y_OFFSET = 132.9f;
	private static readonly Vector2 FIRST_POSITION = new Vector2(0, 73.2f);
	[SerializeField]
	private RectTransform bgRect;
	private Vector2 bgBaseSize;

	public bool isPanelActive { get { return thisObject.activeSelf; } }
	public void Initialize()
	{
		if (isInitialized) {
			return;
		}
		isInitialized = true;
		thisObject = this.gameObject;
		confirmTransform = transform.Find ("ConfirmButton").GetComponent<RectTransform> ();
		confirmButton = confirmTransform.GetComponent<Button> ();
		cancelTransform = transform.Find ("CancelButton").GetComponent<RectTransform> ();
		cancelButton = cancelTransform.GetComponent<Button> ();
		removeTransform = transform.Find ("RemoveButton").GetComponent<RectTransform> ();
		removeButton = removeTransform.GetComponent<Button> ();
		// The base size fits the three-button layout; the tile layout subtracts one Y_OFFSET from
		// it.
		bgBaseSize = bgRect.sizeDelta;
		thisObject.SetActive (false);
	}

	public void ShowControlPanel(bool isShow, Structures.StuffType currentStuff)
	{
		thisObject.SetActive (isShow);
		// Hiding skips rewiring, so old listeners stay until the panel is shown again.
		if (!isShow) {
			return;
		}
		SetButtonVisible (currentStuff);
		// Clearing first stops listeners from earlier showings piling up, which would make one
		// click run several actions.
		confirmButton.onClick.RemoveAllListeners ();
		cancelButton.onClick.RemoveAllListeners ();
		removeButton.onClick.RemoveAllListeners ();
		// Remove previous methods
		if (currentStuff == Structures.StuffType.building) {
			confirmButton.onClick.AddListener (HomeManager.Instance.buildScript.SaveBuilding);
			cancelButton.onClick.AddListener (HomeManager.Instance.buildScript.ResetPosition);
			removeButton.onClick.AddListener (HomeManager.Instance.buildScript.RemoveBuilding);
		} else if (currentStuff == Structures.StuffType.tile) {
			confirmButton.onClick.AddListener (HomeManager.Instance.grassScript.Confirm);
			removeButton.onClick.AddListener (HomeManager.Instance.grassScript.Remove);
		} else {
			// Unknown kinds leave all three buttons with no listeners.
			Debug.LogWarning ("No such type");
		}
	}

	private void SetButtonVisible(Structures.StuffType currentType)
	{
		if (currentType == Structures.StuffType.building) {
			confirmButton.gameObject.SetActive (true);
			cancelButton.gameObject.SetActive (true);
			removeButton.gameObject.SetActive (true);
			removeTransform.anchoredPosition = FIRST_POSITION;
			// Buildings stack remove, cancel and confirm from the bottom up, at y = 73.2, 206.1
			// and 339.0.
			cancelTransform.anchoredPosition = FIRST_POSITION + new Vector2(0, Y_OFFSET);
			confirmTransform.anchoredPosition = FIRST_POSITION + new Vector2(0, Y_OFFSET * 2);
			bgRect.sizeDelta = bgBaseSize;
		} else if (currentType == Structures.StuffType.tile) {
			confirmButton.gameObject.SetActive (true);
			// Tiles have no cancel action, so cancel hides and confirm moves into its slot at y =
			// 206.1.
			cancelButton.gameObject.SetActive (false);
			removeButton.gameObject.SetActive (true);
			removeTransform.anchoredPosition = FIRST_POSITION;
			confirmTransform.anchoredPosition = FIRST_POSITION + new Vector2(0, Y_OFFSET);
			bgRect.sizeDelta = bgBaseSize - new Vector2(0, Y_OFFSET);
		} else {
			Debug.LogWarning ("No such type");
		}
	}

	public void SetButtonActiveness(bool isActive)
	{
		confirmButton.interactable = isActive;
		cancelButton.interactable = isActive;
		removeButton.interactable = isActive;
	}

	public void SetResetActiveness(bool isActive)
	{
		cancelButton.interactable = isActive;
	}
}
