using UnityEngine;

//	ScaleAnimatorScript:
/// <summary>
///  Animates a GameObject's scale with two different states of "Play" and "Idle".
///  ScaleAnimatorScript will start determining attributes of scale,
///  for a number of stages where the timings and scale are specified. 
///  Instead of lerping directly from original scale to target scale, will lerp 
///  between different keyframes describe in sceen.
/// </summary>
public class ScaleAnimatorScript : MonoBehaviour 
{
	// duration of each stage
	public float[]			durations;
	// target scale for each stage
	public Vector3[]		scales;
	
	Vector3	initialScale;

	EState 	state = EState.Idle;
	float	time;
	int	stage;
	Vector3	stageStartScale;
	
	// Use this for initialization
	void Awake ()
	{
		initialScale = transform.localScale;
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateState();
	}

	//set our new state of animation
	void
	SetState(EState newState)
	{
		switch(newState)
		{
		case EState.Idle:
			transform.localScale = initialScale;
			break;
		
		case EState.Play:
			//start from beginning
			time = 0.0f;
			stage = 0;
			
			stageStartScale = initialScale;
			break;
		}
		
		state = newState;
	}
	
	void UpdateState(	)
	{
		switch (state)
		{
		case EState.Idle: break;
			
		case EState.Play:	
			time += Time.deltaTime;

			float relTime = 1.0f;
			if(durations[stage] > 0.0f)
				relTime = Mathf.Clamp ( time / durations[stage], 0.0f, 1.0f ) ;

			transform.localScale = Vector3.Lerp(stageStartScale, scales[stage], relTime);
			
			if(relTime >= 1.0f)
			{
				stage ++;
				//are still more stages?
				if(stage < durations.Length)
				{
					stageStartScale = transform.localScale;
					
					//restart
					time = 0.0f;
				}
				//goto idle state
				else
					SetState(EState.Idle);
			}	
			break;
		}
	}
	
	//enter the play state
	public void
	Play()
	{
		SetState (EState.Play);
	}
	
	//enter the idle state
	public void
	Stop()
	{
		SetState (EState.Idle);
	}

	enum EState
	{
		Idle,
		Play
	}
}
