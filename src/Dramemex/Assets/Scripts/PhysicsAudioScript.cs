using UnityEngine;

/// <summary>
/// Plays audio when this object hits another object at a specified speed.
/// </summary>
public class PhysicsAudioScript : MonoBehaviour
{
	// Public editor variables.
	public AudioSource	audioSource;
    public AudioClip    impactAudio;
    public AudioClip[]  impactAudioArray;
	public float 		speedForMaxVolume;

	// Properties to scale audio by.
	public float 		maxVolume = 1.0f;

	// Use this for initialization.
	void Awake () 
	{
	}
    
	// Use this for initialization.
	void Start () 
	{
	}

    // Update is called once per frame
	void Update () 
	{
	}

	void OnCollisionEnter (Collision collision)
    {
        if (SFXControllerScript.instance.SFXEnabled() == false)
        {
            return;
        }
        
		if (audioSource)
		{
            if (impactAudio || impactAudioArray.Length > 0)
			{
                // Play random impact audio.
                AudioClip impactAudioClip = impactAudioArray.Length > 0 ? impactAudioArray[RandomExt.Range(0, impactAudioArray.Length)] : impactAudio;

                // This guards against a null entry in the array.
                if ( impactAudioClip != null)
                {
					// Volume grows linearly with impact speed up to speedForMaxVolume. For
					// example, with speedForMaxVolume 10, a speed of 5 and maxVolume 1, the volume
					// is 0.5.
					float volume = maxVolume * Mathf.Min(Mathf.InverseLerp(0.0f, speedForMaxVolume, collision.relativeVelocity.magnitude), 1.0f);
                    audioSource.clip = impactAudioClip;
                    audioSource.volume = volume;
                    audioSource.Play();
                }
            }
		}
	}
}
