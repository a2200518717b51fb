/*
 * Fades a modal out after a reward button is pressed. StartFading lays a stripped-down copy of the
 * button over the original, and a coroutine fades the modal and its particles and then the copy.
 * When the copy is gone, it raises fadingOver. ResetGroups restores alpha, interaction and
 * particle colours on each reopen and removes the old copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModalFadingBehaviour : MonoBehaviour 
{
    [SerializeField] CanvasGroup modalGroup;
    GameObject buttonToDuplicate;
    CanvasGroup buttonGroup;
    GameObject buttonDuplicated;

    [SerializeField] List<ParticleSystem> particleSystems;
    ParticleSystem.Particle[] particles;
    ParticleSystem.ColorOverLifetimeModule colorModule;
    ParticleSystem.MinMaxGradient minMaxGradient;

    public event Action fadingOver;

    float modalSpeedCoeff = 2.0f;
    float buttonSpeedCoeff = 1.0f;

    /// <summary>
    /// Modal alpha below which the button copy starts fading.
    /// </summary>
    float BUTTON_START_FADE_OUT = 0.5f;

    public void ResetGroups()
    {
        modalGroup.alpha = 1;
        modalGroup.interactable = true;

        if (buttonDuplicated != null)
            Destroy(buttonDuplicated);

        foreach (var item in particleSystems)
        {
            colorModule = item.colorOverLifetime;
            colorModule.enabled = true;
            minMaxGradient = colorModule.color;
            // Forces a single opaque white colour, undoing the alpha lowered by an earlier fade.
            minMaxGradient.mode = ParticleSystemGradientMode.Color;
            minMaxGradient.color = Color.white;
            colorModule.color = minMaxGradient;
        }
    }
    public void StartFading(GameObject buttonToDuplicate)
    {
        modalGroup.interactable = false;

        buttonDuplicated = Instantiate(buttonToDuplicate);
        // Parented under this object, then placed exactly over the original button.
        buttonDuplicated.transform.parent = transform;

        buttonDuplicated.transform.position = buttonToDuplicate.transform.position;

        if (buttonDuplicated.GetComponent<Animator>())
            buttonDuplicated.GetComponent<Animator>().enabled = false;

        if (buttonDuplicated.GetComponent<UnityEngine.UI.Button>())
            Destroy(buttonDuplicated.GetComponent<UnityEngine.UI.Button>());

        buttonGroup = buttonDuplicated.AddComponent<CanvasGroup>();

        StartCoroutine(FadingRoutine());
    }

    IEnumerator FadingRoutine()
    {
        bool isOver = false;
             
        while (!isOver)
        {
            // Worked timing: starting from alpha 1 at 2 per second, the modal crosses 0.5 after
            // about 0.25 s. The copy then loses 1 per second and reaches 0 about 1 s later, so
            // fadingOver fires roughly 1.25 s after StartFading.
            modalGroup.alpha = modalGroup.alpha - modalSpeedCoeff * Time.deltaTime;
            FadeParticles(modalGroup.alpha);

            if (modalGroup.alpha < BUTTON_START_FADE_OUT)
            {
                buttonGroup.alpha = buttonGroup.alpha - buttonSpeedCoeff * Time.deltaTime;

                if (buttonGroup.alpha <= 0)
                {
                    if (fadingOver != null)
                        fadingOver();

                    isOver = true;
                    yield break;
                }
            }

            yield return null;
        }       
    }

    void FadeParticles(float alphaValue)
    {
        // A null or empty list skips the particle update.
        if (particleSystems == null || particleSystems.Count <= 0)
            return;

        Color color = Color.white;
        color.a = alphaValue;

        foreach (var item in particleSystems)
        {
            colorModule = item.colorOverLifetime;
            minMaxGradient = colorModule.color;
            minMaxGradient.color = color;
            colorModule.color = minMaxGradient;
        }
    }
}
