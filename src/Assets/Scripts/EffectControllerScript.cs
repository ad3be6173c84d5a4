/*
 * Controls all child particle systems of an object as one effect, starting or stopping them
 * together and optionally playing a random clip on start. Awake collects the systems, including
 * inactive ones, and starts or stops them according to startOnAwake. The class also exposes a
 * per-object copy of a renderer's material for other code to animate.
 */
using UnityEngine;

public class EffectControllerScript : MonoBehaviour
{
    public bool startOnAwake = false;

    public ParticleSystem[] speedControlledSystems;

    public AudioClip[] soundOnPlay;

    public Renderer rendererToControl;
    Material materialToControl;

    ParticleSystem[] particleSystems;

    void Awake()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>(true);

        if (rendererToControl)
        {
            // Renderer.material returns an instance owned by this object, which OnDestroy
            // destroys.
            materialToControl = rendererToControl.material;
        }

        if (startOnAwake)
        {
            Play();
        }
        else
        {
            Stop();
        }
    }

    void OnDestroy()
    {
        if (materialToControl)
        {
            Destroy(materialToControl);
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public Material GetControlledMaterial()
    {
        return materialToControl;
    }

    public void Play(bool state)
    {
        if (state)
        {
            Play();
        }
        else
        {
            Stop();
        }
    }

    public void Play()
    {
        foreach (ParticleSystem ps in particleSystems)
        {
            ps.Play();
        }

        if (soundOnPlay != null && soundOnPlay.Length > 0)
        {
            SFXControllerScript.instance.PlaySound(soundOnPlay[RandomExt.Range(0, soundOnPlay.Length)]);
        }
    }

    public void Stop()
    {
        foreach (ParticleSystem ps in particleSystems)
        {
            ps.Stop();
        }
    }

    /// <summary>
    /// True if any collected system is still alive; null entries for destroyed systems are skipped.
    /// </summary>
    public bool IsPlaying()
    {
        bool playing = false;

        foreach (ParticleSystem ps in particleSystems)
        {
            if (ps != null && ps.IsAlive())
            {
                playing = true;
            }
        }

        return playing;
    }

    public void SetStartSpeed(float speed)
    {
        // Affects only the listed systems, not every child system.
        if (speedControlledSystems != null && speedControlledSystems.Length > 0)
        {
            foreach (ParticleSystem ps in speedControlledSystems)
            {
                // MainModule is a struct, but its setters write through to the particle system, so
                // assigning to the local copy takes effect.
                ParticleSystem.MainModule main = ps.main;

                main.startSpeed = speed;
            }
        }
    }
}
