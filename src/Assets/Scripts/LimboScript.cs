using UnityEngine;

public class LimboScript : MonoBehaviour {

	private Vector3 initialLocalPosition;
	private Quaternion initialLocalRotation;
	private Rigidbody rigidBody;
	private bool initialised = false;

	void Awake() {
		initialLocalPosition = transform.localPosition;
		initialLocalRotation = transform.localRotation;
		rigidBody = GetComponent<Rigidbody>();
		initialised = true;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Reset() {
		if(!initialised) {
			return;
		}
		transform.localPosition = initialLocalPosition;
		transform.localRotation = initialLocalRotation;
		rigidBody.velocity = Vector3.zero;
		rigidBody.angularVelocity = Vector3.zero;

		// toggle active state to reset the rigidbody simulation for the collider (otherwise collider may still be far away from the mesh)
		bool active = gameObject.activeSelf;
		if(active) {
			gameObject.SetActive(false);
			gameObject.SetActive(true);
		}
	}

	public void OnCollisionWithRunner(RunnerScript runner) {
		
	}

}
