using UnityEngine;

// marks the water of a water jump: a runner that touches it falls in
public class WaterJumpScript : MonoBehaviour {

}
