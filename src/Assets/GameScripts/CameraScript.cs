/*
 * Keeps the camera following a tracked object in LateUpdate, with its height locked to the
 * starting height. Other code sets desiredOffsetToObject and desiredSize, and the camera eases
 * toward them a little each frame.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {

	public GameObject objectToTrack;
	public float cameraLerp = 1f;

	public static CameraScript instance {
		get;
		private set;
	}
	public Vector3 desiredOffsetToObject {
		get;
		set;
	}
	public Vector3 offsetToObject {
		get;
		set;
	}
	public Vector3 originalOffsetToObject {
		get;
		private set;
	}
	public float desiredSize {
		get;
		set;
	}
	public float size {
		get {
			return myCamera.orthographicSize;
		}
		set {
			// Setting size snaps the zoom and also resets desiredSize, so no easing follows.
			desiredSize = myCamera.orthographicSize = value;
		}
	}

	private Vector3 initialPosition;
	private Camera myCamera;

	void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		
		myCamera = GetComponent<Camera>();
		desiredSize = myCamera.orthographicSize;
	}

	// Use this for initialization
	void Start () {
		initialPosition = transform.position;
		// The starting offset comes from scene placement, so objectToTrack must be assigned before
		// Start.
		offsetToObject = transform.position - objectToTrack.transform.position;
		originalOffsetToObject = offsetToObject;
		desiredOffsetToObject = offsetToObject;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void LateUpdate() {
		transform.position = objectToTrack.transform.position + offsetToObject;
		transform.position = new Vector3(transform.position.x, initialPosition.y, transform.position.z);

		// Unscaled time keeps the easing going while timeScale is zero. With cameraLerp 1 at 60
		// fps, each frame closes about 1/60 of the remaining gap.
		myCamera.orthographicSize = Mathf.Lerp(myCamera.orthographicSize, desiredSize, cameraLerp * Time.unscaledDeltaTime);
		offsetToObject = Vector3.Lerp(offsetToObject, desiredOffsetToObject, cameraLerp * Time.unscaledDeltaTime);
	}
}
