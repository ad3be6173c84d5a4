/*
 * Moves and animates one runner, player or AI, as a state machine whose SetState runs ExitState
 * for the old state, resets timeInState and then does the entry work. Forward speed comes from
 * velocityT, which grows from 0 to 1 over timeToReachMaxVelocity seconds while running, jumping or
 * sliding. FixedUpdate turns the eased form of velocityT into the rigidbody's z velocity.
 * Collisions drive the transitions: any contact after the minimum jump time ends a jump, hurdles
 * and water jumps cause FallHurdle, and limbos cause FallBarrier. Most sounds need a
 * RunnerPlayerControllerScript on the same object, and animation events relayed from a child turn
 * on ground impacts and footsteps.
 */
using UnityEngine;

public class RunnerScript : MonoBehaviour {

	public enum EState {
		Warmup,
		Running,
		Jump,
		FallHurdle,	// fall when colliding with a hurdle
		Slide,
		FallBarrier	// fall when colliding with an obstacle that we can only slide under
	};

	/// <summary>
	/// FixedUpdate lerps forward speed between minVelocity and maxVelocity by GetVelocityTInvExp.
	/// </summary>
	public float minVelocity = 0.5f;
	public float maxVelocity = 5.0f;
	/// <summary>
	/// Seconds of Running, Jump or Slide it takes velocityT to go from 0 to 1.
	/// </summary>
	public float timeToReachMaxVelocity = 30.0f;
	public float decreaseOnHurdleImpact = 0.5f;
	public float decreaseOnWaterJumpImpact = 0.5f;
	public float animSpeedMultiplier = 2.0f;
	public float minTimeAfterJumpToLand = 0.25f;	// time of jump before allowing to land
	public float fallDrag = 2.0f;
	/// <summary>
	/// Set as the y velocity once, when Jump is entered.
	/// </summary>
	public float jumpVelocity = 15.0f;
	public GameObject groundImpact;
	public GameObject waterImpact;
	public GameObject cameraEffect;
	public GameObject hairNode;
	public float yOrientationWarmup;	// y orientation during the warmup phase

	/// <summary>
	/// Progress from 0 to 1 toward top speed; Warmup and both falls reset it to 0, so a fall loses
	/// all built-up speed.
	/// </summary>
	private float velocityT = 0.0f;
	private Vector3 initialPosition;
	private EState state;
	private Rigidbody rigidBody;
	private Animator animator;
	private float timeSinceJump;
	/// <summary>
	/// True from Warmup until Running is first exited; it selects the RunningStart trigger and adds
	/// 1 to the animation speed multiplier.
	/// </summary>
	private bool initialSprint = false;
	/// <summary>
	/// Set by an animation event and cleared on entering a fall, so the ground impact effect waits
	/// for that event.
	/// </summary>
	private bool startGroundImpact = false;
	private float timeInState = 0.0f;
	private bool playedShrinkSound = false;
	private RunnerPlayerControllerScript player;
	private AudioSource footstepAudioSource;

	void Awake() {
		rigidBody = GetComponent<Rigidbody>();
		animator = GetComponentInChildren<Animator>();
		player = GetComponent<RunnerPlayerControllerScript>();
		footstepAudioSource = GetComponent<AudioSource>();
		// Captured once, so Reset always returns the runner to its spawn position.
		initialPosition = transform.position;
	}

	// Use this for initialization
	void Start () {
		// The effects start hidden; the Enable methods below show and restart them.
		groundImpact.SetActive(false);
		waterImpact.SetActive(false);
		if(cameraEffect != null) {
			cameraEffect.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		UpdateState();
	}

	public void SetState(EState newState) {
		ExitState(newState);
		timeInState = 0.0f;
		switch(newState) {
		case EState.Warmup:
			velocityT = 0.0f;
			rigidBody.velocity = new Vector3(0.0f, 0.0f, 0.0f);
			initialSprint = true;
			SetExclusiveTrigger("Warmup");
			// ExitState(Warmup) sets the rotation back to identity.
			transform.rotation = Quaternion.Euler(0.0f, yOrientationWarmup, 0.0f);
			break;
		case EState.Running:
			if(initialSprint) {
				SetExclusiveTrigger("RunningStart");
			} else {
				SetExclusiveTrigger("Running");
			}
			break;
		case EState.Jump:
			timeSinceJump = 0.0f;
			// Keeps the x and z speed and replaces only y.
			rigidBody.velocity = new Vector3(rigidBody.velocity.x, jumpVelocity, rigidBody.velocity.z);
			SetExclusiveTrigger("Jump");
			if(player != null) {
				SFXControllerScript.instance.PlaySound(GameSceneScript.instance.jumpSound);
			}
			break;
		case EState.FallHurdle:
			velocityT = 0.0f;
			// Falls turn off collisions with every hurdle and limbo and add drag; ExitState for
			// either fall undoes both.
			EnableCollisionWithObstacles(false);
			rigidBody.drag = fallDrag;
			SetExclusiveTrigger("FallHurdle");
			startGroundImpact = false;
			EnableCameraEffect(true);
			break;
		case EState.FallBarrier:
			velocityT = 0.0f;
			EnableCollisionWithObstacles(false);
			rigidBody.drag = fallDrag;
			SetExclusiveTrigger("FallBarrier");
			startGroundImpact = false;
			EnableCameraEffect(true);
			break;
		case EState.Slide:
			playedShrinkSound = false;
			// Collisions between the first child collider and every limbo are ignored, so the
			// slide passes under them; ExitState(Slide) turns them back on.
			LimboScript[] limbos = FindObjectsOfType<LimboScript>();
			foreach(LimboScript limbo in limbos) {
				Physics.IgnoreCollision(GetComponentInChildren<Collider>(), limbo.GetComponentInChildren<Collider>());
			}
			SetExclusiveTrigger("Slide");
			break;
		}
		state = newState;
	}

	private void UpdateState() {
		timeInState += Time.deltaTime;
		switch(state) {
		case EState.Warmup:
			break;
		case EState.Running:
			UpdateVelocity(true);
			break;
		case EState.Jump:
			timeSinceJump += Time.deltaTime;
			UpdateVelocity(true);
			break;
		case EState.Slide:
			// The shrink sound plays once, when the slide has lasted longer than the player's
			// maxPressTimeForJump; a runner without a player controller never plays it.
			if(!playedShrinkSound && player != null && timeInState > player.maxPressTimeForJump) {
				SFXControllerScript.instance.PlaySound(GameSceneScript.instance.shrinkDownSound);
				playedShrinkSound = true;
			}
			UpdateVelocity(true);
			break;
		}
	}

	private void ExitState(EState nextState) {
		switch(state) {
		case EState.Warmup:
			transform.rotation = Quaternion.identity;
			break;
		case EState.Running:
			// Leaving Running resets the animation speed and ends the initial sprint bonus.
			animator.SetFloat("speedMultiplier", 1.0f);
			initialSprint = false;
			break;
		case EState.Slide:
			LimboScript[] limbos = FindObjectsOfType<LimboScript>();
			foreach(LimboScript limbo in limbos) {
				Physics.IgnoreCollision(GetComponentInChildren<Collider>(), limbo.GetComponentInChildren<Collider>(), false);
			}
			if(player != null && nextState == EState.Running) {
				SFXControllerScript.instance.PlaySound(GameSceneScript.instance.shrinkUpSound);
			}
			break;
		case EState.FallHurdle:
			EnableCollisionWithObstacles(true);
			rigidBody.drag = 0.0f;
			EnableGroundImpact(false);
			EnableWaterImpact(false);
			EnableCameraEffect(false);
			break;
		case EState.FallBarrier:
			EnableCollisionWithObstacles(true);
			rigidBody.drag = 0.0f;
			EnableGroundImpact(false);
			EnableWaterImpact(false);
			EnableCameraEffect(false);
			break;
		case EState.Jump:
			if(player != null && nextState == EState.Running) {
				SFXControllerScript.instance.PlaySound(GameSceneScript.instance.landSound);
			}
			break;
		}
	}

	void FixedUpdate() {

		// Only moving states set z velocity; in Warmup and during falls, z is left to physics and
		// drag.
		if(state == EState.Running || state == EState.Jump || state == EState.Slide) {
			rigidBody.velocity = new Vector3(rigidBody.velocity.x, rigidBody.velocity.y, Mathf.Lerp(minVelocity, maxVelocity, GetVelocityTInvExp()));
		}
	}

	public float TimeInState() {
		return timeInState;
	}

	/// <summary>
	/// Every trigger is cleared first, so a trigger set earlier but not yet consumed cannot fire
	/// after this one.
	/// </summary>
	private void SetExclusiveTrigger(string trigger) {
		animator.ResetTrigger("Warmup");
		animator.ResetTrigger("RunningStart");
		animator.ResetTrigger("Running");
		animator.ResetTrigger("Jump");
		animator.ResetTrigger("FallHurdle");
		animator.ResetTrigger("FallBarrier");
		animator.ResetTrigger("Slide");
		animator.SetTrigger(trigger);
	}

	public void SetOutfitTexture(Sprite sprite) {
		if(sprite == null) {
			return;
		}
		// Includes inactive children; Renderer.material gives this renderer its own material
		// instance, so only this runner's texture changes.
		SkinnedMeshRenderer skin = GetComponentInChildren<SkinnedMeshRenderer>(true);
		skin.material.mainTexture = sprite.texture;
	}

	public void SetOutfitHair(GameObject hair) {
		// Existing hair is destroyed before any is added, so a null argument leaves the runner
		// with no hair.
		NGUITools.DestroyChildren(hairNode.transform);
		if(hair != null) {
			GameObject clone = Instantiate(hair);
			clone.transform.SetParent(hairNode.transform, false);
		}
	}

	private void EnableCameraEffect(bool enable) {
		if(cameraEffect == null) {
			return;
		}
		if(enable) {
			// Clears and restarts the particles only when inactive, so repeated enable calls don't
			// restart the effect.
			if(!cameraEffect.activeSelf) {
				cameraEffect.SetActive(enable);
				cameraEffect.GetComponent<ParticleSystem>().Clear(true);
				cameraEffect.GetComponent<ParticleSystem>().Play(true);
			}
		} else {
			if(cameraEffect.activeSelf) {
				cameraEffect.SetActive(false);
			}
		}
	}

	private void EnableGroundImpact(bool enable) {
		if(enable) {
			if(!groundImpact.activeSelf) {
				groundImpact.SetActive(enable);
				groundImpact.GetComponent<ParticleSystem>().Clear(true);
				groundImpact.GetComponent<ParticleSystem>().Play(true);
			}
		} else {
			if(groundImpact.activeSelf) {
				groundImpact.SetActive(false);
			}
		}
	}

	private void EnableWaterImpact(bool enable) {
		if(enable) {
			if(!waterImpact.activeSelf) {
				waterImpact.SetActive(enable);
				waterImpact.GetComponent<ParticleSystem>().Clear(true);
				waterImpact.GetComponent<ParticleSystem>().Play(true);
				// The splash plays for the player always, and for other runners only until the
				// game reaches End.
				if(player != null || GameSceneScript.instance.GetState() != GameSceneScript.EState.End) {
					SFXControllerScript.instance.PlaySound(GameSceneScript.instance.splashSound);
				}
			}
		} else {
			if(waterImpact.activeSelf) {
				waterImpact.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Ease-out curve 1 − (1 − t)²: a t of 0.5 gives 0.75, so speed builds quickly and levels off
	/// near the maximum.
	/// </summary>
	public float GetVelocityTInvExp() {
		float invT = (1.0f - velocityT);
		float invTSquared = invT * invT;
		return 1.0f - invTSquared;
	}

	private void UpdateVelocity(bool increaseVelocity) {
		if(increaseVelocity) {
			// With a timeToReachMaxVelocity of 30 at 60 fps, each frame adds about 1/1800; the
			// clamp keeps the value within 0..1.
			velocityT += Time.deltaTime / timeToReachMaxVelocity;
			velocityT = Mathf.Clamp(velocityT, 0.0f, 1.0f);
		}
		// For example, a velocityT of 0.5 with an animSpeedMultiplier of 2 gives 1.0 after the
		// initial sprint and 2.0 during it.
		animator.SetFloat("speedMultiplier", (initialSprint ? 1.0f : 0.0f) + velocityT * animSpeedMultiplier);
	}

	void EnableCollisionWithObstacles(bool enableCollision) {
		// enable/disable collision between us runner object and other obtacles
		HurdleScript[] hurdles = FindObjectsOfType<HurdleScript>();
		foreach(HurdleScript hurdle in hurdles) {
			Physics.IgnoreCollision(GetComponent<Collider>(), hurdle.GetComponentInChildren<Collider>(), !enableCollision);
		}
		LimboScript[] limbos = FindObjectsOfType<LimboScript>();
		foreach(LimboScript limbo in limbos) {
			Physics.IgnoreCollision(GetComponent<Collider>(), limbo.GetComponentInChildren<Collider>(), !enableCollision);
		}
	}

	void OnCollisionWithHurdle(HurdleScript hurdle) {
		// Hits that arrive while the runner is already in this fall are ignored, so each fall
		// plays one sound and enters the state once.
		if(state != EState.FallHurdle) {
			SetState(EState.FallHurdle);
			if(player != null || GameSceneScript.instance.GetState() != GameSceneScript.EState.End) {
				SFXControllerScript.instance.PlaySound(GameSceneScript.instance.boingSound);
			}
		}
	}

	void OnCollisionWithWaterJump(WaterJumpScript waterJump) {
		if(state != EState.FallHurdle) {
			SetState(EState.FallHurdle);
			EnableWaterImpact(true);
		}
	}

	void OnCollisionWithLimbo(LimboScript limbo) {
		if(state != EState.FallBarrier) {
			SetState(EState.FallBarrier);
			if(player != null || GameSceneScript.instance.GetState() != GameSceneScript.EState.End) {
				SFXControllerScript.instance.PlaySound(GameSceneScript.instance.boingSound);
			}
		}
	}

	void OnCollisionWithToken(CollectibleTokenScript token) {
		token.Collected();
		GameControllerScript.instance.AwardTokens(1, "BONUS", true);
	}

	void OnCollisionEnter(Collision collision) {
		// Any contact, obstacle or not, ends a jump once minTimeAfterJumpToLand has passed;
		// contacts before that time are ignored.
		if(state == EState.Jump) {
			if(timeSinceJump >= minTimeAfterJumpToLand) {
				SetState(EState.Running);
			}
		}
		// Checks go hurdle, water jump, limbo, then track, and only the first match counts.
		HurdleScript hurdle = collision.collider.GetComponentInParent<HurdleScript>();
		if(hurdle != null) {
			OnCollisionWithHurdle(hurdle);
		} else {
			WaterJumpScript waterJump = collision.collider.GetComponentInParent<WaterJumpScript>();
			if(waterJump != null) {
				OnCollisionWithWaterJump(waterJump);
			} else {
				LimboScript limbo = collision.collider.GetComponentInParent<LimboScript>();
				if(limbo != null) {
					OnCollisionWithLimbo(limbo);
				} else {
					TrackScript track = collision.collider.GetComponent<TrackScript>();
					if(track != null) {
						// The ground impact shows only during a fall, and only after the animation
						// event has set startGroundImpact.
						if(startGroundImpact) {
							if(state == EState.FallHurdle || state == EState.FallBarrier) {
								EnableGroundImpact(true);
							}
						}
					}
				}
			}
		}
	}

	void OnTriggerEnter(Collider collider) {
		CollectibleTokenScript token = collider.gameObject.GetComponent<CollectibleTokenScript>();
		if(token != null) {
			OnCollisionWithToken(token);
		}
	}

	void OnCollisionStay(Collision collision) { // in case we land on another object while jumping (for example on a track section that loads up after the jump is activated)
		if(state == EState.Jump) {
			if(timeSinceJump >= minTimeAfterJumpToLand) {
				SetState(EState.Running);
			}
		}
		// Repeating the track check here shows the impact even when the runner was already
		// touching the ground when the event fired.
		TrackScript track = collision.collider.GetComponent<TrackScript>();
		if(track != null) {
			if(startGroundImpact) {
				if(state == EState.FallHurdle || state == EState.FallBarrier) {
					EnableGroundImpact(true);
				}
			}
		}
	}

	public EState GetState() {
		return state;
	}

	/// <summary>
	/// Called through the child's animation event relay.
	/// </summary>
	public void StartGroundImpact() {
		startGroundImpact = true;
	}

	/// <summary>
	/// Plays only for the player, only with SFX on, and never over a footstep that is still
	/// playing.
	/// </summary>
	public void Footstep() {
		if(player != null) {
			if(footstepAudioSource != null) {
				if(!footstepAudioSource.isPlaying) {
					if(SFXControllerScript.instance.SFXEnabled()) {
						footstepAudioSource.Play();
					}
				}
			}
		}
	}

	/// <summary>
	/// Warmup zeroes the speed; if the runner was falling, ExitState first turns obstacle
	/// collisions back on.
	/// </summary>
	public void Reset() {
		transform.position = initialPosition;
		SetState(EState.Warmup);
	}

}
