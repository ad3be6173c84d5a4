using UnityEngine;

public enum EMusic { StartupMusic, TitleMusic, IngameMusic };

//	MusicControllerScript:
/// <summary>
///  Plays the music of the current game state from the clips of ConfigCommonScript.
/// </summary>
public class MusicControllerScript : MonoBehaviour 
{
	public EMusic currentMusic { get; private set; }

	AudioSource audioSource;

	// singleton
	public static MusicControllerScript instance { get; private set; }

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

	public AudioClip
	ClipForMusic(EMusic music)
	{
		switch(music)
		{
			case EMusic.StartupMusic: return ConfigCommonScript.instance.startupMusic;
			case EMusic.TitleMusic: return ConfigCommonScript.instance.titleMusic;
			case EMusic.IngameMusic: return ConfigCommonScript.instance.ingameMusic;
		}
		return null;
	}

	public void
	PlayMusic(EMusic music)
	{
		currentMusic = music;

		if(!SaveDataScript.instance.MusicEnabled())
			return;

		audioSource.Stop();
		audioSource.clip = ClipForMusic(music);
		// the startup jingle plays once, then the title music takes over
		audioSource.loop = music != EMusic.StartupMusic;
		audioSource.volume = ConfigCommonScript.instance.musicVolume;
		if(audioSource.clip != null)
			audioSource.Play();
	}

	public void
	StopMusic()
	{
		audioSource.Stop();
	}

	public bool
	IsMusicPlaying()
	{
		return audioSource.isPlaying;
	}
}
