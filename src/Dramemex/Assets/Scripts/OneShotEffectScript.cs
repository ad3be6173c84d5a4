using UnityEngine;

/// <summary>
/// Used for a prefab which can be played as a one-shot effect and will handle its own destruction afterwards, or
/// can be put back in a pool for re-use.
/// </summary>
public class OneShotEffectScript : MonoBehaviour 
{
    // Public editor variables.
    [HideInInspector] public ObjectPoolScript fromPool;
    public bool waitForAudio = false;
    public bool destroyOnFinish = false;
    public AudioSource triggerAudioSource;
    public AudioClip[] triggerAudioClips;

    // This is a bit of a hack: if we set the colour of a particle sprite at run-time we need to clone the material.
    // So this allows us to specify a renderer, which will have its material value cloned and passed back out using "GetControlledMaterial".
    public Renderer rendererToControl;

    // Components to check against on each update.
    ParticleSystem[] particleSystems;
    Animator[] animators;
    AudioSource[] audioSources;

    bool initialised = false;

    // Cache variables.
    Material materialToControl;
    
	// Use this for initialization.
    void Awake ()
    {
        Init();
	}
    
    void OnDestroy ()
    {
        if (materialToControl)
        {
            Destroy(materialToControl);
        }
    }

    void Start ()
    {
    }

    void Init()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>(true);
        animators = GetComponentsInChildren<Animator>(true);
        audioSources = GetComponentsInChildren<AudioSource>(true);

        if (rendererToControl)
        {
            materialToControl = rendererToControl.material;
        }

        initialised = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
        bool testComplete = true;

        // Animations need to be completely finished -- so normalized time is greater than 1 and they are not currently changing
        // between states (=> single-shot, not looping).
        foreach (ParticleSystem ps in particleSystems)
        {
            if (ps != null && ps.IsAlive())
            {
                testComplete = false;
            }
        }

        foreach (Animator animator in animators)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f || animator.IsInTransition(0) == true)
            {
                testComplete = false;
            }
        }

        if (waitForAudio)
        {
            foreach (AudioSource source in audioSources)
            {
                if (source.isPlaying)
                {
                    testComplete = false;
                }
            }
        }

        if (testComplete)
        {
            // Destroy or recycle particle system.
            if (fromPool != null)
            {
                fromPool.ReleaseObject(gameObject);
            }
            else if (destroyOnFinish)
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
	}

    public void Play ()
    {
        if (!initialised)
        {
            Init();
        }

        gameObject.SetActive(true);

        // Restart all of the components.
        foreach (ParticleSystem ps in particleSystems)
        {
            ps.Play();
        }

        if (triggerAudioSource != null)
        {
            if (triggerAudioClips.Length > 0)
            {
                triggerAudioSource.clip = triggerAudioClips[RandomExt.Range(0, triggerAudioClips.Length)];
            }

            if (SFXControllerScript.instance.SFXEnabled() == true)
            {
                triggerAudioSource.Play();
            }
        }
    }

    public Material GetControlledMaterial ()
    {
        return materialToControl;
    }

    public void Reset()
    {
        foreach (ParticleSystem ps in particleSystems)
        {
            ps.Stop();
            ps.Clear();
        }

        if (triggerAudioSource != null)
        {
            triggerAudioSource.Stop();
        }
    }
}
