/*
 * Takes the player at the home location through placing the trailer on a cell and confirming it,
 * sending a numbered analytics event at each stage. Placing starts a coroutine that waits for the
 * placed object to exist, then raises its sprite's sorting order. Confirming saves the building,
 * restores input and the trailer's material, then destroys this tutorial object.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep4 : MonoBehaviour {

	[SerializeField]
	private Animation grayAnimation;

	[Header("Step0")]
	[SerializeField]
	private GameObject step0;
	[SerializeField]
	private Button cellButton;
	[SerializeField]
	private Text bubbleText;

	[Header("Step1")]
	[SerializeField]
	private GameObject step1;
	[SerializeField]
	private Button confirmButton;

	[Header("AdditionalData")]
	[SerializeField]
	private Material spriteMaterial;
	[SerializeField]
	private Material trailerMaterial;

	private SpriteRenderer trailerRenderer;

	void Start()
	{
		grayAnimation.Play();
		cellButton.onClick.AddListener(CellButtonClicked);
		confirmButton.onClick.AddListener(ConfirmButtonClicked);
		PlayStep0Animations();

        // The one-shot listener reports event 3 when the footer back button is used.
        UIHomeLocation.Instance.AddOneShotListenerToFooterBackButton(() =>
        {
            GameAnalytics.Instance.SendTutorial4StepsEvent(3);
        });
	}

	void CellButtonClicked()
	{
		HomeManager.Instance.buildScript.Place((int)Stuff.StuffID.Trailer);
		PlayStep1Animations();
	    // Events are numbered 1 for placing, 2 for confirming and 3 for the footer back button.
	    GameAnalytics.Instance.SendTutorial4StepsEvent(1);
	}

	void ConfirmButtonClicked()
	{
		TutorialManager.Instance.HomeLocationTutorialCompleted(true);
		UIHomeLocation.Instance.GetComponent<GraphicRaycaster>().enabled = true;
		HomeManager.Instance.buildScript.SaveBuilding();
		UIHomeLocation.Instance.ShowTutorialArrow();
		// Puts the sprite material back on the renderer that RepaintTrailer found.
		trailerRenderer.material = spriteMaterial;
		Destroy(gameObject);
	    GameAnalytics.Instance.SendTutorial4StepsEvent(2);
	}

	#region Animations

	void PlayStep0Animations()
	{
		// Blocks input to UICanvas while the first panel is shown.
		GameObject.Find("UICanvas").GetComponent<GraphicRaycaster>().enabled = false;
		step0.SetActive(true);
		step1.SetActive(false);
	}

	void PlayStep1Animations()
	{
		step0.SetActive(false);
		step1.SetActive(true);
		// The gray overlay image switches to the sprite material during the second panel.
		grayAnimation.GetComponent<Image>().material = spriteMaterial;
		StartCoroutine(RepaintTrailer());
	}

	/// <summary>
	/// Polls by name once per frame. The first lookup happens only after a yield, so it never runs
	/// in the same frame that called Place.
	/// </summary>
	System.Collections.IEnumerator RepaintTrailer()
	{
		GameObject trailer = null;
		while (trailer == null)
		{
			yield return null;
			trailer = GameObject.Find("1200");
		}
		trailerRenderer = trailer.transform.Find("Sprites/House").GetComponent<SpriteRenderer>();
		trailerRenderer.sortingOrder = 17;
	}

	#endregion
}
