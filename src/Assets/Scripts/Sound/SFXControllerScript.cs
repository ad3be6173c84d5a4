using UnityEngine;

public enum ESound { Click, CollectToken };

//	SFXControllerScript:
/// <summary>
///  Controls sound effects and swooshes.
///  This is transform attach to camera and used for non-3d sounds.
/// </summary>
public class SFXControllerScript : MonoBehaviour 
{
	// audio clips
	//short-form access
	public AudioClip click;
	public AudioClip collectToken;

	AudioSource audioSource;
	
	// singleton
	public static SFXControllerScript instance { get; private set; }

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		
		DontDestroyOnLoad(gameObject);
		
		audioSource = GetComponent<AudioSource>();
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// stay with camera
		if(Camera.main != null)
		{
			transform.position = Camera.main.transform.position;
			transform.rotation = Camera.main.transform.rotation;
		}
	}

	public void
	PlaySound(ESound sound, float volumeScale = 1.0f, bool exclusive = false, bool interrupt = false)
	{
		if(!SFXEnabled())
			return;
		
		AudioClip clip = null;
		// get sound clip
		switch(sound)
		{
			case ESound.Click: clip = click; volumeScale = 0.1f; break;
			case ESound.CollectToken: clip = collectToken; volumeScale = 0.2f; break;
		}

		//play clip if not null
		if(clip != null)
		{
			// play oneshot
			if(!exclusive)
				audioSource.PlayOneShot(clip, volumeScale);
			// play clip on sfx audio source
			else
			{
				if( !interrupt && audioSource.isPlaying )
					return;
				
				audioSource.Stop ();
				
				audioSource.clip = clip;				
				audioSource.Play ();
			}
		}
	}

	public bool
	IsAudioPlaying()
	{
		return audioSource.isPlaying;
	}


	public void
	PlaySound(AudioClip soundClip, float volumeScale = 1.0f)
	{
		if(!SFXEnabled())
			return;
		audioSource.PlayOneShot(soundClip, volumeScale);
	}

	public void
	PlaySound(AudioClip[] soundClipArray, float volumeScale = 1.0f)
	{
		if(!SFXEnabled())
			return;
		if(soundClipArray == null || soundClipArray.Length <= 0)
			return;
		audioSource.PlayOneShot(soundClipArray[RandomExt.Range(0, soundClipArray.Length )], volumeScale);
	}

	public bool
	SFXEnabled()
	{
		return SaveDataScript.instance.SFXEnabled();
	}
	public void
	SetSFXEnabled(bool enabled)
	{
		SaveDataScript.instance.SetSFXEnabled( enabled );
	}
}
