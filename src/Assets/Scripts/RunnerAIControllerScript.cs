using UnityEngine;

public class RunnerAIControllerScript : MonoBehaviour {

	public float distanceFromObjectToJump = 1.0f;

	private RunnerScript runner;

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

		TrackSectionScript trackSection = TrackGeneratorScript.instance.GetTrackSectionFromPosition(transform.position);
		bool obstacleIsLimbo = false;
		if(trackSection != null && trackSection.hasObstacle) {
			float distToObstacle = trackSection.transform.position.z - transform.position.z;
			if(distToObstacle < distanceFromObjectToJump && distToObstacle > -distanceFromObjectToJump) {
				// play the "jump" animation (except if the obstacle is the limbo, in which case we make the player do the "slide" animation (what's presented to the user as "ducking") if we can't jump high enough to clear it)
				if(trackSection.obstacleType == TrackSectionScript.EObstacle.Hurdle || trackSection.obstacleType == TrackSectionScript.EObstacle.WaterJump) {
					// jump over the obstacle unless we have already past it
					if(distToObstacle > 0.0f && runner.GetState() == RunnerScript.EState.Running) {
						runner.SetState(RunnerScript.EState.Jump);
					}
				} else {
					obstacleIsLimbo = true;
					if(runner.GetState() == RunnerScript.EState.Running) {
						runner.SetState(RunnerScript.EState.Slide);
					}
				}
			} 
		}
		if(!obstacleIsLimbo && runner.GetState() == RunnerScript.EState.Slide) {
			runner.SetState(RunnerScript.EState.Running);
		}
	}

}
