using UnityEngine;

public class AudioSourceController : MonoBehaviour {

	AudioSource audioSource;

	void Awake() {
		audioSource = GetComponent<AudioSource>();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (SFXControllerScript.instance != null && audioSource.enabled != SFXControllerScript.instance.SFXEnabled()) {
			audioSource.enabled = SFXControllerScript.instance.SFXEnabled();
		}
	}
}
