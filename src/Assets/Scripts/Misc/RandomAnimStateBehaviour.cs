using UnityEngine;

//	RandomAnimStateBehaviour:
/// <summary>
///  Performs basic random animation. 
///  To randomize the animation, 
///  define a "randomIndex" int parameter in the animator and in the StateMachineBehaviour, 
///  Set this parameter to OnStateMachineEnter to get a random number between 0 and numAnims-1.
///  The integer is set at when entering a new state, and the animator should branch according to this value.
///  Be wary though, that the value will keep getting randomized upon the state machine entering.
///  Connect the AnimationStateBehaviour to a transistion to remove this behaviour.
/// </summary>
public class RandomAnimStateBehaviour : StateMachineBehaviour 
{
	public int numAnims;
	
	override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
		animator.SetInteger("randomIndex", RandomExt.Range(0, numAnims));
	}
}
