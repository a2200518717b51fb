/*
 * Animates a UI element between two anchored positions, and optionally between two rotations and
 * two CanvasGroup alpha values. Callers request open or close through ChangePosition, which turns
 * the request into a running status and a progress value from 0 to 1. Update then eases that
 * progress with SmoothStep each frame and sets the status back to idle when it finishes. Close
 * runs from the start values to the end values, and open runs the other way. Setup is lazy and
 * happens on the first non-idle request, so Update never touches the transform before then.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasSliderBehaviour : MonoBehaviour
{
	public enum SliderStatus
	{
		open,
		close,
		idle
	}

    [SerializeField]
	private Vector2 startPosition;
    [SerializeField]
	private Vector2 endPosition;
    [SerializeField]
	private bool isRotating;
    [SerializeField]
	private float speedCoeff = 1.0f;
    [SerializeField]
	private Vector3 startRotation;
    [SerializeField]
	private Vector3 endRotation;
	private Quaternion startRotationQuat;
	private Quaternion endRotationQuat;

    [SerializeField]
	private bool isChangingOpaque;
    [SerializeField]
	private float startOpaque;
    [SerializeField]
	private float endOpaque;
    [SerializeField]
	private bool isTurningObjectOff;
	/// <summary>
	/// Starts at 1 so that the first request, through 1 - progress, begins its animation at 0.
	/// </summary>
	private float progress = 1.0f;

	private SliderStatus currentStatus = SliderStatus.idle;
	/// <summary>
	/// Holds the last requested direction. Unlike currentStatus, it is not reset to idle when the
	/// animation ends, so repeating a finished request is ignored.
	/// </summary>
	private SliderStatus previousStatus = SliderStatus.idle;
	public bool isStartPosition { get; protected set; }
	private bool isInitialized;
	private RectTransform thisTransform;
	private CanvasGroup thisGroup;

    private void Initialize()
	{
		if (isInitialized) {
			return;
		}
		this.isInitialized = true;
		thisTransform = GetComponent<RectTransform> ();
		isStartPosition = true;
		if (isRotating) {
			startRotationQuat = Quaternion.Euler (startRotation);
			endRotationQuat = Quaternion.Euler (endRotation);
		}
        if (isChangingOpaque) {
            thisGroup = GetComponent<CanvasGroup>();
        }
    }

    public void ChangePosition(SliderStatus newStatus)
    {
        if (newStatus == SliderStatus.idle) {
			return;
		}
		if (!this.isInitialized) {
			this.Initialize ();
		}
        // Reversing mid-animation mirrors progress, and because SmoothStep is symmetric the
        // element continues from where it is. For example, closing at 0.3 (eased 0.216 toward the
        // end) becomes opening at 0.7, which eases 0.784 from end back to start: the same point.
        if (currentStatus != SliderStatus.idle && currentStatus != newStatus)
        {
            progress = Mathf.Clamp01(1.0f - progress);
            currentStatus = newStatus;
            previousStatus = currentStatus;
        }
        else if (previousStatus != newStatus)
        {
            // Reached when idle and given a new direction. A finished animation left progress at 1
            // or more, so it clamps to 0 and the run starts from its beginning.
            progress = Mathf.Clamp01(1.0f - progress);
            currentStatus = newStatus;
            previousStatus = currentStatus;
        }
        else
        {
            return;
        }
        // Reactivates the object, which a completed close may have switched off, so that Update
        // runs again.
        gameObject.SetActive(true);

        if (newStatus == SliderStatus.open)
        {
            this.isStartPosition = true;
        }
        else if (newStatus == SliderStatus.close)
        {
            this.isStartPosition = false;
        }
    }

    void Update ()
    {
		if (currentStatus == SliderStatus.close) {
			progress += Time.deltaTime * speedCoeff;
			// SmoothStep clamps progress to 0..1, so a last frame that overshoots 1 lands exactly
			// on the end values.
			thisTransform.anchoredPosition = Vector2.Lerp (startPosition, endPosition, Mathf.SmoothStep(0,1,progress));
			if (isRotating) {
				thisTransform.rotation = Quaternion.Lerp (startRotationQuat, endRotationQuat, Mathf.SmoothStep(0,1,progress));
			}
			if (isChangingOpaque) {
				thisGroup.alpha = Mathf.Lerp (startOpaque, endOpaque, Mathf.SmoothStep(0,1,progress));
			}

			// Only the close direction can deactivate the object once it finishes.
			if (progress >= 1.0f) {
				currentStatus = SliderStatus.idle;
				if (isTurningObjectOff) {
					gameObject.SetActive (false);
				}
			}
		} else if (currentStatus == SliderStatus.open) {
			progress += Time.deltaTime * speedCoeff;
			thisTransform.anchoredPosition = Vector2.Lerp (endPosition, startPosition, Mathf.SmoothStep(0,1,progress));
			if (isRotating) {
				thisTransform.rotation = Quaternion.Lerp (endRotationQuat, startRotationQuat, Mathf.SmoothStep(0,1,progress));
			}
			if (isChangingOpaque) {
				thisGroup.alpha = Mathf.Lerp (endOpaque, startOpaque, Mathf.SmoothStep(0,1,progress));
			}
			if (progress > 1.0f) {
				currentStatus = SliderStatus.idle;
			}
		}
        
    }

    /// <summary>
    /// Changes the opacity and deactivation options at runtime. The CanvasGroup is fetched here
    /// only if none was cached before.
    /// </summary>
    public void ChangeSettings(bool isTransparent = false, bool isTurningObject = false)
    {
        isChangingOpaque = isTransparent;
        if (isTransparent && thisGroup == null)
        {
            thisGroup = GetComponent<CanvasGroup>();
        }

        isTurningObjectOff = isTurningObject;
    }
}
