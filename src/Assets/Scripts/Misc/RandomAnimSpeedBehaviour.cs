/*
 * Gives an animator a random playback speed for one state, and restores the speed it had before
 * when that state exits.
 */
using UnityEngine;

public class RandomAnimSpeedBehaviour : StateMachineBehaviour 
{
	public float speedMultiplier = 1.0f;
	public float speedVariance;

	/// <summary>
	/// Holds the speed to restore on exit.
	/// </summary>
	float oldSpeed;

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		oldSpeed = animator.speed;
		animator.speed = speedMultiplier + RandomExt.Range(-speedVariance, speedVariance);
	}

	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{

		animator.speed = oldSpeed;
	}
}
