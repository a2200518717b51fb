/*
 * Animates buttons that StuffButtonBehaviour passes in through its stuffButtonAnimate event. Each
 * button first moves to this object's position and doubles in size. A clone of its StuffImage
 * child then flies to homeRect and shrinks while the button fades. Per-button state is kept in
 * buttonsList and advanced by Update. When an entry finishes, both objects are destroyed and
 * stuffPurchased is raised with the entry's category.
 */
using UnityEngine;
using System.Collections.Generic;
using Tapitalist;

/// <summary>
/// Holds one running animation; startPosition, startScale and progress are reset when the entry
/// switches stage.
/// </summary>
public class StuffButtonAmimation
{
    public RectTransform animObject;
    public RectTransform imageRect;
    public MarketAnimationController.AnimStage currentStage;
    public CanvasGroup thisGroup;
    public Vector3 startPosition;
    public Vector2 startScale;
    public float progress;
    public Stuff.Category category;
}

public class MarketAnimationController : MonoBehaviour
{

    public delegate void StuffPurchased(Stuff.Category category);
    [SerializeField] private RectTransform homeRect;
    private static readonly Vector3 minTargetScale = new Vector3(0.2f, 0.2f, 0.2f);
    private RectTransform thisTransform;
    private bool isInitialized;
    private List<StuffButtonAmimation> buttonsList = new List<StuffButtonAmimation>();
    /// <summary>
    /// Progress gained per second: at 60 fps that is about 0.05 a frame, so each stage passes 1
    /// after roughly 21 frames.
    /// </summary>
    private float speedCoeff = 3;

    public enum AnimStage
    {
        scaleUp,
        movingToHome
    }

    public static event StuffPurchased stuffPurchased;

    private void Initialize()
    {
        // OnEnable runs on every enable, so the flag keeps GetButton subscribed only once.
        if (isInitialized)
        {
            return;
        }
        isInitialized = true;
        thisTransform = GetComponent<RectTransform>();
        StuffButtonBehaviour.stuffButtonAnimate += GetButton;
    }

    private void OnEnable()
    {
        Initialize();
        // Update stops while the object is disabled, so entries left over are destroyed here and
        // never raise stuffPurchased.
        for (int i = buttonsList.Count-1; i >= 0; i--)
        {
            Destroy(buttonsList[i].animObject.gameObject);
            Destroy(buttonsList[i].imageRect.gameObject);
            buttonsList.RemoveAt(i);
        }
    }

    public void GetButton(GameObject button, Stuff.Category category)
    {
        StuffButtonAmimation animable = new StuffButtonAmimation();
        animable.category = category;
        animable.animObject = button.GetComponent <RectTransform>();
        animable.animObject.SetParent(thisTransform);
        // The clone is parented to the button, so during scaleUp it moves and scales with the
        // button.
        animable.imageRect = Instantiate(animable.animObject.Find("StuffImage"), animable.animObject).GetComponent<RectTransform>();
        animable.thisGroup = animable.animObject.GetComponent<CanvasGroup>();
        animable.startPosition = animable.animObject.position;
        animable.startScale = animable.animObject.localScale;
        animable.currentStage = AnimStage.scaleUp;
        animable.progress = 0;
        
        buttonsList.Add(animable);

    }

    private void Update()
    {
        // Walking backwards keeps the remaining indices valid after RemoveAt.
        for (int i = buttonsList.Count-1; i >= 0; i--)
        {
            if (buttonsList[i].currentStage == AnimStage.scaleUp)
            {
                buttonsList[i].animObject.position = Vector3.Lerp(buttonsList[i].startPosition, thisTransform.position, 
                    Mathf.SmoothStep(0,1,buttonsList[i].progress));
                buttonsList[i].animObject.localScale = Vector2.Lerp(buttonsList[i].startScale, buttonsList[i].startScale * 2, 
                    Mathf.SmoothStep(0, 1, buttonsList[i].progress));
                buttonsList[i].progress += Time.deltaTime * speedCoeff;
                if (buttonsList[i].progress > 1)
                {
                    // The overshoot is dropped, and SmoothStep clamps to 0..1, so the next stage
                    // starts from its beginning.
                    buttonsList[i].progress = 0;
                    buttonsList[i].currentStage = AnimStage.movingToHome;
                    // SetParent keeps world position and scale, so the clone starts where it is
                    // drawn and is no longer under the button's CanvasGroup fade.
                    buttonsList[i].startPosition = buttonsList[i].imageRect.position;
                    buttonsList[i].imageRect.SetParent(thisTransform);
                    buttonsList[i].startScale = buttonsList[i].imageRect.localScale;
                }
            }
            else if (buttonsList[i].currentStage == AnimStage.movingToHome)
            {
                buttonsList[i].thisGroup.alpha = 1 - buttonsList[i].progress;
                buttonsList[i].imageRect.position = Vector3.Lerp(buttonsList[i].startPosition, homeRect.position,
                Mathf.SmoothStep(0, 1, buttonsList[i].progress));
                buttonsList[i].imageRect.localScale = Vector3.Lerp(buttonsList[i].startScale, minTargetScale,
                    Mathf.SmoothStep(0, 1, buttonsList[i].progress));
                buttonsList[i].progress += Time.deltaTime * speedCoeff;
                if (buttonsList[i].progress > 1)
                {
                    Destroy(buttonsList[i].imageRect.gameObject);
                    Destroy(buttonsList[i].animObject.gameObject);
                    // The category is read from the entry, which is only removed after subscribers
                    // are called.
                    if(stuffPurchased != null)
                    {
                        stuffPurchased(buttonsList[i].category);
                    }
                    buttonsList.RemoveAt(i);
                }
            }
        }
    }

}
