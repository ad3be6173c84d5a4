using UnityEngine;

//	RotateScript:
/// <summary>
///  Debug script. If attached to a transform, will rotate it at a constant rotate speed.
/// </summary>
public class RotateScript : MonoBehaviour {

	public Vector3 rotateSpeed;

	Quaternion refRotation;
	Vector3	rot = Vector3.zero;

	// Use this for initialization
	void Start () 
	{
		refRotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () 
	{
		rot += rotateSpeed * Time.deltaTime;
		
		rot.x = Mathf.Repeat(rot.x, 360.0f);
		rot.y = Mathf.Repeat(rot.y, 360.0f);
		rot.z = Mathf.Repeat(rot.z, 360.0f);
		
		transform.rotation = Quaternion.Euler(rot) * refRotation;
	}
	
	//current euler rotation (rotspeed * time)
	public Vector3
	GetRotationValues()
	{
		return rot;
	}	
}
