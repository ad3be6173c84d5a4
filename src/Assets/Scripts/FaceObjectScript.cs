/*
 * Each frame, turns this object toward faceObject when one is set, otherwise points it along
 * faceWorldVector in world space.
 */
using UnityEngine;

public class FaceObjectScript : MonoBehaviour
{
    public GameObject faceObject;
    public Vector3 faceWorldVector = Vector3.forward;

    void Start()
    {
    }

    void Update()
    {
        if (faceObject)
        {
            transform.rotation = Quaternion.LookRotation(faceObject.transform.position - transform.position);
        }
        else
        {
            transform.rotation = Quaternion.LookRotation(faceWorldVector);
        }
    }
}
