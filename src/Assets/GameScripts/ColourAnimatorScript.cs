/*
 * Animates a UI Text colour through a sequence of target colours, each reached over its matching
 * duration, then returns to the colour captured in Awake. Play starts from whatever colour the
 * text has now. Update lerps through the stages in order, and Stop restores the initial colour at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColourAnimatorScript : MonoBehaviour {

	enum EState {
		Idle,
		Play
	};
	
	public float[] durations;
	public Color[] colours;

	private Color initialColour;
	private EState state;
	private float time;
	private int stage;
	private Color stageStartColour;

	private Text text;
	
	void Awake() {
		text = GetComponent<Text> ();
		// This is the colour that Idle, and therefore Stop or the end of playback, restores.
		initialColour = GetColour ();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		UpdateState ();
	}
	
	void SetState(EState newState) {
		switch (newState) {
		case EState.Idle:
			SetColour(initialColour);
			break;
		case EState.Play:
			time = 0;
			stage = 0;
			stageStartColour = GetColour();
			break;
		}
		
		state = newState;
	}

	
	void UpdateState() {
		switch (state) {
		case EState.Idle:
			break;
		case EState.Play:

			time += Time.deltaTime;
			float percent = 1f;
			// A duration of zero or less jumps to that stage's colour in a single frame.
			if(durations[stage] > 0f) {
				percent = Mathf.Clamp(time / durations[stage], 0f, 1f);
			}
			SetColour(Color.Lerp(stageStartColour, colours[stage], percent));

			// Each stage starts from the colour the previous stage ended on. Example: durations
			// [0.5, 1] with colours [red, white] fade to red over half a second, then red to white
			// over one second, then snap back.
			if( percent >= 1f ) {
				// Go to next stage
				stage++;
				// The length of durations sets the stage count, so colours must have at least as
				// many entries.
				if( stage < durations.Length ) {
					// Next stage
					stageStartColour = GetColour();
					time = 0;
					
				} else {
					// Finished Playing - go back to idle
					SetState(EState.Idle);
				}
			}

			break;
		}
	}

	void SetColour(Color newColor) {
		// Without a Text component SetColour does nothing, and GetColour returns white.
		if (text) {
			text.color = newColor;
		} 
	}
	Color GetColour() {
		if (text) {
			return text.color;
		}
		return Color.white;
	}

	public void Play() {
		SetState (EState.Play);
	}
	public void Stop() {
		SetState (EState.Idle);
	}
}
