using UnityEngine;

/// <summary>
/// Animates the texture of the mesh that this is attached to over time by swapping in textures from
/// 'textures' property.
/// </summary>
public class TextueAnimatorScript : MonoBehaviour
{
    public Texture[] textures;
    public float speed;



    private float time;

    private Material material;

    void Awake()
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer != null)
        {
            // Create a new material so we don't affect any other gameobjects using the shared material.
            material = renderer.material;
        }
    }

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (textures != null && textures.Length > 0)
        {
            time = Mathf.Repeat(time + Time.deltaTime * speed, textures.Length);

            int textureIndex = Mathf.Clamp(Mathf.FloorToInt(time), 0, textures.Length - 1);

            if (material != null)
            {
                material.mainTexture = textures[textureIndex];
            }
        }
    }

    void OnDestroy()
    {
        if (material != null)
        {
            Destroy(material);
        }
    }
}
