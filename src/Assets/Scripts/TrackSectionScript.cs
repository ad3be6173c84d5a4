using UnityEngine;

// A piece of the track: its ground carries TrackScript, its obstacle (if any) stands at the section's position
public class TrackSectionScript : MonoBehaviour {

	public enum EObstacle {
		Hurdle,
		WaterJump,
		Limbo
	};

	public HurdleScript hurdle;
	public WaterJumpScript waterJump;
	public LimboScript limbo;
	public CollectibleTokenScript[] tokens;

	public bool hasObstacle { get; private set; }
	public EObstacle obstacleType { get; private set; }

	public void Setup(bool obstacle, EObstacle type, bool withTokens) {
		hasObstacle = obstacle;
		obstacleType = type;
		hurdle.Reset();
		limbo.Reset();
		hurdle.gameObject.SetActive(obstacle && type == EObstacle.Hurdle);
		waterJump.gameObject.SetActive(obstacle && type == EObstacle.WaterJump);
		limbo.gameObject.SetActive(obstacle && type == EObstacle.Limbo);
		foreach(CollectibleTokenScript token in tokens) {
			token.gameObject.SetActive(withTokens);
		}
	}
}
