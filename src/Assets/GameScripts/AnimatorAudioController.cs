using UnityEngine;

public class AnimatorAudioController : MonoBehaviour {

	public float volume = 1f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void PlaySound(AudioClip audio) {
		if (SFXControllerScript.instance != null && audio != null) {
			SFXControllerScript.instance.PlaySound(audio, volume);
		}
	}
}
