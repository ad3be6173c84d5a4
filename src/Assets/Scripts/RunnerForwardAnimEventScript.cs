using UnityEngine;

public class RunnerForwardAnimEventScript : MonoBehaviour {

	RunnerScript runner;

	void Awake() {
		runner = GetComponentInParent<RunnerScript>();
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void StartGroundImpact() {
		runner.StartGroundImpact();
	}

	public void Footstep() {
		runner.Footstep();
	}

}
