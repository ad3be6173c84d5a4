/*
 * Turns left mouse button input into runner states during normal, unpaused play: holding the
 * button starts a slide from running, and releasing it turns a short press into a jump or a longer
 * one back into running.
 */
using UnityEngine;

public class RunnerPlayerControllerScript : MonoBehaviour {

	private RunnerScript runner;
	private float pressDuration;
	public float maxPressTimeForJump = 0.5f;

	void Awake() {
		runner = GetComponent<RunnerScript>();
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(GameSceneScript.instance.GetState() != GameSceneScript.EState.Normal || GameControllerScript.instance.IsPaused()) {
			return;
		}

		if(Input.GetMouseButton(0)) {
			// mouse down
			pressDuration += Time.unscaledDeltaTime;
			if(runner.GetState() == RunnerScript.EState.Running) {
				runner.SetState(RunnerScript.EState.Slide);
			}
		} else {
			// mouse up
			if(runner.GetState() == RunnerScript.EState.Slide) {
				// With the default 0.5, a release after the runner reports 0.3 seconds in the
				// slide jumps, while a release after 0.8 seconds only resumes running.
				if(runner.TimeInState() < maxPressTimeForJump) {
					runner.SetState(RunnerScript.EState.Jump);
				} else {
					runner.SetState(RunnerScript.EState.Running);
				}
			}
			pressDuration = 0.0f;
		}
	}

}
