/*
 * Plays a one-shot particle burst that flies from a given point to a UI target chosen by an enum
 * value, then hides itself. Awake subscribes StartParticles to the ModalParticlesEmit event and
 * deactivates the object. Each event resolves the target transform and material, restarts the
 * system and raises isStartMovement. Update then rewrites every live particle's position and size
 * each frame, with a per-index delay, until the last particle arrives.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ModalParticlesBehaviour : MonoBehaviour
{
    /// <summary>
    /// Lerp fraction at which a particle counts as arrived and is shrunk to zero.
    /// </summary>
    private const float PERCENT_OF_DISTANCE = 0.97f;
    /// <summary>
    /// Multiplies the lerp fraction into startSize, so a gold particle at fraction 0.5 has size 10.
    /// </summary>
    private const float GOLD_SIZE_COEFF = 20;
    private const float MONEY_SIZE_COEFF = 50;

    /// <summary>
    /// Indexed by the enum's integer value in SetMaterial, so list order must follow the enum.
    /// </summary>
    [SerializeField]
    private List<Material> materials;

    private ParticleSystem.Particle[] particles;
    private ParticleSystem.TextureSheetAnimationModule textureSheetModule;

    private Vector2 initialPosition;
    /// <summary>
    /// Recomputed on every read, in this transform's local space, so a moving target is followed.
    /// Without a target it logs a warning per read and returns the local origin.
    /// </summary>
    private Vector2 endPosition
    {
        get
        {
            if (endTargetTransform != null)
            {
                return thisTransform.InverseTransformPoint(endTargetTransform.position);
            }
            else
            {
                Debug.LogWarning("No endTargetTransform!");
                return Vector3.zero;
            }
        }
    }
   
    private Transform endTargetTransform;

    private ParticleSystem particleSystem;

    private float timeOfIdling = 2.0f;
    private float timeOfFlying = 0.5f;
    private float currentTimeOfFlying;
    /// <summary>
    /// Delay per particle index as a fraction of the flight: particle 3 lags by 0.15, which is
    /// 0.075 s when timeOfFlying is 0.5.
    /// </summary>
    private float percentsToDelay = 0.05f;
    private float sizeCoeff = MONEY_SIZE_COEFF;

    private bool isStartMovement;

    private Transform thisTransform;
    private Subscription subscribetEvent;

    private void Awake()
    {
        thisTransform = transform;
        particleSystem = GetComponent<ParticleSystem>();
        textureSheetModule = particleSystem.textureSheetAnimation;
        subscribetEvent = EventAggregator.ModalParticlesEmit.Subscribe
            ((startPosition, targertTransform) => StartParticles(startPosition, targertTransform));
        // Hidden right after subscribing so Update does nothing until an event arrives.
        gameObject.SetActive(false);
    }
    private void StartParticles(Vector2 startPosition, ModalParticlesData.ParticlesTargertTransform particlesTargert)
    {
        // If no UI singleton exists, the previous endTargetTransform is kept.
        GetTransformPosition(particlesTargert);
        SetMaterial(particlesTargert);
        initialPosition = thisTransform.InverseTransformPoint(startPosition);
        gameObject.SetActive(true);
        // Stop before Play restarts emission even if the system is still playing.
        particleSystem.Stop();
        particleSystem.Play();
        currentTimeOfFlying = 0.0f;
        isStartMovement = true;
    }

    private void GetTransformPosition(ModalParticlesData.ParticlesTargertTransform particlesTargert)
    {
        // The active scene's name decides which UI singleton supplies the target.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "scene")
        {
            if (UICanvas.Instance != null)
            {
                endTargetTransform = UICanvas.Instance.GetTargetPosition(particlesTargert);
            }
        }
        else
        {
            if (UIHomeLocation.Instance != null)
            {
                endTargetTransform = UIHomeLocation.Instance.GetTargetPosition(particlesTargert);
            }
        }
    }

    private void SetMaterial(ModalParticlesData.ParticlesTargertTransform particlesTargert)
    {
        GetComponent<ParticleSystemRenderer>().material = materials[((int)particlesTargert)];
        textureSheetModule.enabled = particlesTargert == ModalParticlesData.ParticlesTargertTransform.Gold;
        // Any other enum value keeps the previous sizeCoeff.
        switch(particlesTargert)
        {
            case ModalParticlesData.ParticlesTargertTransform.Cash:
                sizeCoeff = MONEY_SIZE_COEFF;
                break;
            case ModalParticlesData.ParticlesTargertTransform.Gold:
                sizeCoeff = GOLD_SIZE_COEFF;
                break;
        }
    }

    private void Update()
    {
        if (isStartMovement)
        {
            bool isAllParticlesOnPosition = false;
            if (particleSystem.particleCount > 0)
            {
                particles = new ParticleSystem.Particle[particleSystem.particleCount];
                particleSystem.GetParticles(particles);
                for (int i = 0; i < particles.Length; i++)
                {
                    // Example: at 0.25 s of a 0.5 s flight, particle 4 gets 0.5 - 0.2 = 0.3. Max
                    // holds particles that have not started at the start point.
                    float timeCoefficientPerParticle = Mathf.Max(0.0f, 
                    (currentTimeOfFlying / timeOfFlying) - (percentsToDelay * i));

                    particles[i].position =
                    Vector3.Lerp(initialPosition, endPosition, timeCoefficientPerParticle);
                    
                    if (timeCoefficientPerParticle >= PERCENT_OF_DISTANCE)
                    {
                        particles[i].startSize = 0.0f;
                        // The flag is overwritten for each particle, so only the last one decides
                        // completion. It lags all earlier ones, so its arrival means all have
                        // arrived.
                        isAllParticlesOnPosition = true;
                    }
                    else
                    {
                        particles[i].startSize =
                        Mathf.Max(0.0f, timeCoefficientPerParticle * sizeCoeff);
                        isAllParticlesOnPosition = false;
                    }
                }
                // Advanced after positioning, so on the first frame every particle sits at the
                // start.
                currentTimeOfFlying += Time.deltaTime;
                particleSystem.SetParticles(particles, particleSystem.particleCount);
                if (isAllParticlesOnPosition)
                {
                    isStartMovement = false;
                    // Deactivation stops Update until the next event restarts the burst.
                    gameObject.SetActive(false);
                }
            }
        }

    }

    void OnDestroy()
    {
        if(subscribetEvent != null)
            subscribetEvent.Unsubscribe();
    }
}
