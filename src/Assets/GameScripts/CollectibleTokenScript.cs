using UnityEngine;

public class CollectibleTokenScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Collected() {
		gameObject.SetActive(false);
	}
}
