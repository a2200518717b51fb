/*
 * A panel that slides down when shown and up when hidden. Update advances progress between 0 and 1
 * at lerpSpeedCoeff per second, about half a second end to end, and eases the vertical anchored
 * position with SmoothStep. Initialize caches the panel height and snaps it to hidden.
 */
using UnityEngine;

/// <summary>
/// Shows asset loading progress.
/// </summary>
public class LocationLoadingNotification : MonoBehaviour {
    /// <summary>
    /// Example: height 100 moves between 65 (hidden) and about -38.5 (shown).
    /// </summary>
    private const float EXTRA_HEIGHT_COEFF = 1.3f;

    private float height;
    private RectTransform thisRectTransform;
    private bool isShowing;
    private float progress, lerpSpeedCoeff = 2;
    /// <summary>
    /// Only y is ever written, so x stays 0.
    /// </summary>
    private Vector2 anchorPosition;
    private float targetYPosition;

    public static LocationLoadingNotification instance {
        get;
        private set;
    }

    private void Awake() {
        Initialize();
    }

    public void Initialize() {
        instance = this;
        thisRectTransform = GetComponent<RectTransform>();
        height = thisRectTransform.rect.height;
        InstaHide();
    }

    private void InstaHide() {
        // Snaps to height / 2, not to the lerp's hidden end of height / 2 * 1.3.
        thisRectTransform.anchoredPosition = new Vector2(0, height / 2);
        progress = 0;
        isShowing = false;
    }


    public void Show() {
        gameObject.SetActive(true);
        isShowing = true;
    }

    public void Hide() {
        // Stays active so Update can still run the slide out.
        gameObject.SetActive(true);
        isShowing = false;
    }

    private void Update() {
        // Idle once fully hidden or fully shown; progress can overshoot past 0 or 1 by one frame's
        // step.
        if (progress <= 0 && !isShowing) {
            return;
        }

        if (progress >= 1 && isShowing) {
            return;
        }

        // SmoothStep clamps progress, so overshoot still lands exactly on an end position; the
        // position uses progress from before this frame's step.
        targetYPosition = Mathf.Lerp(height / 2 * EXTRA_HEIGHT_COEFF, -height / 2 / EXTRA_HEIGHT_COEFF, Mathf.SmoothStep(0, 1, progress));
        anchorPosition.y = targetYPosition;
        thisRectTransform.anchoredPosition = anchorPosition;

        if (isShowing) {
            progress += Time.deltaTime * lerpSpeedCoeff;
        }
        else {
            progress -= Time.deltaTime * lerpSpeedCoeff;
        }
    }
}
