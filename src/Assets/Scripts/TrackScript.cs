using UnityEngine;

// marks the ground of the track that the runners land on
public class TrackScript : MonoBehaviour {

}
