/*
 * Fades a CanvasGroup's alpha in or out over frames in Update, deactivating the object once a
 * fade-out completes.
 */
using UnityEngine;

public class CanvasGroupBehaviour : MonoBehaviour {

	[SerializeField] private CanvasGroup canvasGroup;
	[SerializeField] private float speedCoeff = 2f;

	private float lerpProgress = 1f;
	private bool isHiding = true;

	public void Show()
	{
		// Inverting progress resumes from the current alpha: a hide at 0.3 restarts the show at
		// 0.7.
		lerpProgress = Mathf.Clamp01 (1 - lerpProgress);
		isHiding = false;
		gameObject.SetActive (true);
	}
	public void Hide()
	{
		lerpProgress = Mathf.Clamp01 (1 - lerpProgress);
		isHiding = true;
	}
	public void InstaHide()
	{
		canvasGroup.alpha = 0;
		gameObject.SetActive (false);
	}

	void Update()
	{
		if (lerpProgress >= 1)
			return;
		// With speedCoeff 2, a full fade takes half a second.
		lerpProgress += Time.deltaTime * speedCoeff;
		if (isHiding)
		{
			canvasGroup.alpha = Mathf.Lerp (1f, 0f, Mathf.SmoothStep(0, 1f, lerpProgress));

			if (lerpProgress >= 1 )
				gameObject.SetActive (false);
		} else
		{
			canvasGroup.alpha = Mathf.Lerp (0, 1, Mathf.SmoothStep (0, 1, lerpProgress));
		}
	}
}
