using UnityEngine;

//	RenderNormalsScript:
/// <summary>
///  Debug script. If attached to a game object, will draw its normals in scene view.
/// </summary>
[ExecuteInEditMode]
public class RenderNormalsScript : MonoBehaviour 
{
	public float normalLength = 0.2f;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if(filter) 
		{
			Mesh mesh = filter.sharedMesh;
			if(mesh) 
			{
				Vector3[] vertices = mesh.vertices;
				Vector3[] normals = mesh.normals;
				// Stops at the shorter array, so a mesh without normals draws nothing. Both are
				// transformed into world space, where DrawLine expects its points.
				for (int i=0;i<vertices.Length && i<normals.Length;i++)
				{
					Vector3 p = this.transform.TransformPoint(vertices[i]);
					Vector3 n = this.transform.TransformDirection(normals[i]);
					Debug.DrawLine(p, p + n * normalLength);
				}
			}
		}
	}
}
