/*
 * Hides this object when the scrollbar value is below 0.05. When the value is higher, it shows the
 * object unless the view rect's yMin is no more than 20 units above the content rect's yMin.
 */
using UnityEngine;
using UnityEngine.UI;

public class DownArrowBehaviour : MonoBehaviour
{
    bool isInitialized;
    [SerializeField] RectTransform viewRect;
    [SerializeField] RectTransform contentRect;
    [SerializeField] Scrollbar scrollBar;
    const float TURN_OFF_VALUE = 0.05f;

    public void ReCheck()
    {
        CheckScrollingValue(scrollBar.value);
    }

    void CheckRects()
    {
        if(viewRect.rect.yMin <= contentRect.rect.yMin + 20f)
        {
            SetActiveness(false);
        }
    }

    public void CheckScrollingValue(float value)
    {

        if (value < TURN_OFF_VALUE)
        {
            SetActiveness(false);
        }
        else
        {
            // It is activated first, so CheckRects can switch it off again.
            SetActiveness(true);
            CheckRects(); 
        }
    }

    void SetActiveness(bool isActive)
    {
        gameObject.SetActive(isActive);
    }
}
