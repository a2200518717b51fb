/*
 * Fades a canvas group in whenever a modal publishes its particle event. The handler sets alpha to
 * zero, activates the object and turns off its raycaster. Update then raises alpha by speedCoeff
 * per second, so at 2.0 it is fully opaque after about half a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalFadeInBehaviour : MonoBehaviour 
{
    [SerializeField] CanvasGroup canvasGroup;
    Subscription subscribedEvent;
    GameObject thisGameObject;
    [SerializeField] float speedCoeff = 2.0f;

    void Awake()
    {
        thisGameObject = gameObject;
        subscribedEvent = EventAggregator.ModalParticlesEmit.Subscribe((Vector3 position, ModalParticlesData.ParticlesTargertTransform particlesTargert) => StartFadingIn(position, particlesTargert));
    }

    void StartFadingIn(Vector2 position, ModalParticlesData.ParticlesTargertTransform particlesTargert)
    {
        canvasGroup.alpha = 0;
        thisGameObject.SetActive(true);

        // With the raycaster off, the fading-in layer does not catch clicks.
        GetComponent<GraphicRaycaster>().enabled = false;
    }

    void Update()
    {
        if (canvasGroup.alpha < 1)
            canvasGroup.alpha = canvasGroup.alpha + speedCoeff * Time.deltaTime;
    }

    void OnDestroy()
    {
        if (subscribedEvent != null)
            subscribedEvent.Unsubscribe();
    }
}
