/*
 * Runs one play session as a state machine on the inherited state field. SetState first runs
 * ExitState for the current state and then the entry work for the new one, while Update polls
 * UpdateState every frame. Setup, IntroOnStart and Intro each reset the runners, the track and the
 * best-distance marker. Start waits half a second before Normal sets every runner running, and the
 * wait pauses while a tutorial is shown. In Normal the score follows the player's z position and
 * the camera widens with speed; a player fall moves to End, which slows time until the next state
 * change restores it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneScript : GameSceneBaseScript {

	/// <summary>
	/// Each value's integer index picks the matching entry in outfitTextures and hair, so this
	/// order must match those arrays.
	/// </summary>
	public enum EOutfit {
		Item1,
		Item2,
		Item3,
		Item4,
		Item5,
		Item6,
		Item7,
		Item8,
		Item9
	};

	public RunnerScript playerRunner;
	public TrackGeneratorScript trackGenerator;
	public float cameraSizeMinSpeed;
	public float cameraSizeMaxSpeed;
	public float cameraSizeFall = 1.9f;
	public CameraScript gameCamera;
	public Vector3 cameraOffsetFall;
	public GameObject bestMarker;
	/// <summary>
	/// Score at which Difficulty() reaches 1; with the default 500, a score of 250 gives 0.5.
	/// </summary>
	public int maxDifficultDist = 500;
	public Sprite tutorialSprite;
	[Header("Outfits")]
	public Sprite[] outfitTextures;
	public GameObject[] hair;
	[Header("Tokens")]
	[Header("Audio")]
	public AudioClip jumpSound;
	public AudioClip landSound;
	public AudioClip shrinkDownSound;
	public AudioClip shrinkUpSound;
	public AudioClip splashSound;
	public AudioClip crowdOuchSound;
	public AudioClip boingSound;
	public AudioClip footstepSound;
	public AudioClip noooSound;

	private int score;
	private float countdown;
	private float time;
	private RunnerScript[] runners;
	private Vector3 previousCameraOffset;
	/// <summary>
	/// Cleared the first time Start shows the tutorial, so the tutorial appears at most once per
	/// scene load.
	/// </summary>
	private bool firstPlay = true;
	private AudioSource audioSource;

	public static GameSceneScript instance { get; private set; }

	/// <summary>
	/// A second instance destroys its own GameObject and the first stays the singleton reached
	/// through instance.
	/// </summary>
	void Awake() {
		if(instance != null) {
			Destroy(gameObject);
		}
		else {
			instance = this;
			audioSource = GetComponent<AudioSource>();
		}
	}

	void Start() {
		// Runners are gathered once here, so runners created later are not reset or started by
		// this script.
		runners = FindObjectsOfType<RunnerScript>();
		// Applies the first outfit before the Setup reset, so the player starts with the default
		// texture and hair.
		SetOutfit(EOutfit.Item1);
		SetState(EState.Setup);
	}

	void Update () {
		UpdateState();
	}

	/// <summary>
	/// ExitState still sees the old state, because state is assigned only after the entry switch.
	/// </summary>
	public override void SetState(EState newState) {
		ExitState(newState);
		switch(newState) {
		case EState.Setup:
			// Without the config singleton the config scene is loaded asynchronously, and Reset
			// still runs on this frame.
			if(ConfigCommonScript.instance == null) {
				SceneManager.LoadSceneAsync("ConfigScene");
			}
			Reset();
			break;
		case EState.IntroOnStart:
			Reset();
			break;
		case EState.Intro:
			Reset();
			break;
		case EState.Start:
			score = 0;
			countdown = 0.5f;
			if(!GameControllerScript.instance.IsContinue()) {
				GameControllerScript.instance.AllowContinue(true);
			}
			if(firstPlay && tutorialSprite != null) {
				firstPlay = false;
				GameControllerScript.instance.DisplayTutorial(tutorialSprite);
			}
			break;
		case EState.Normal:
			foreach(RunnerScript runner in runners) {
				runner.SetState(RunnerScript.EState.Running);
			}
			break;
		case EState.End:
			SFXControllerScript.instance.PlaySound(crowdOuchSound);
			if(SFXControllerScript.instance.SFXEnabled()) {
				audioSource.clip = noooSound;
				audioSource.Play();
			}
			// ExitState(End) restores both the camera offset and the camera size.
			gameCamera.desiredOffsetToObject = cameraOffsetFall;
			gameCamera.desiredSize = cameraSizeFall;
			// Slow motion at a tenth of normal speed lasts until ExitState(End) sets it back to 1.
			GameControllerScript.instance.SetTimeScale(0.1f);
			break;
		}
		state = newState;
	}

	private void UpdateState() {
		switch(state) {
		case EState.Setup:
			break;
		case EState.IntroOnStart:
			break;
		case EState.Start:
			// The countdown freezes while a tutorial is on screen, so Normal begins only after the
			// tutorial is gone and 0.5 s have passed.
			if(!GameControllerScript.instance.IsTutorialDisplayed()) {
				countdown -= Time.deltaTime;
				if(countdown <= 0.0f) {
					SetState(EState.Normal);
				}
			}
			break;
		case EState.Normal:
			// Score is the player's forward distance, floored: a z of 42.9 gives 42.
			score = Mathf.FloorToInt(playerRunner.transform.position.z);
			// GetVelocityTInvExp rises from 0 to 1 as the runner speeds up, so the camera size
			// moves from the min-speed value toward the max-speed value.
			gameCamera.desiredSize = Mathf.Lerp(cameraSizeMinSpeed, cameraSizeMaxSpeed, playerRunner.GetVelocityTInvExp());
			time += Time.deltaTime;
			// Only falls of the player runner end the game; falls of other runners are not checked
			// here.
			if(playerRunner.GetState() == RunnerScript.EState.FallHurdle || playerRunner.GetState() == RunnerScript.EState.FallBarrier) {
				SetState(EState.End);
			}
			break;
		case EState.End:
			break;
		}
	}

	private void ExitState(EState nextState) {
		switch(state) {
		case EState.IntroOnStart:
			break;
		case EState.Normal:
			break;
		case EState.End:
			// Offset and size are set directly as well as desired, so the camera snaps back
			// instead of easing out of the fall view.
			gameCamera.desiredOffsetToObject = gameCamera.originalOffsetToObject;
			gameCamera.offsetToObject = gameCamera.originalOffsetToObject;
			gameCamera.size = cameraSizeMinSpeed;
			GameControllerScript.instance.SetTimeScale(1.0f);
			audioSource.Stop();
			break;
		}
	}

	/// <summary>
	/// Resetting each runner puts it in Warmup; the best marker is then moved along z to the saved
	/// best score.
	/// </summary>
	private void Reset() {
		time = 0.0f;
		foreach(RunnerScript runner in runners) {
			runner.Reset();
		}
		trackGenerator.Reset();

		// update distance         
		int bestScore = (SaveDataScript.instance != null) ? SaveDataScript.instance.GetScore() : 0;
		// With a best of 0, or with no save data, the marker is hidden.
		if(bestScore > 0) {
			bestMarker.SetActive(true);
			bestMarker.transform.position = new Vector3(bestMarker.transform.position.x, bestMarker.transform.position.y, bestScore);
		} else {
			bestMarker.SetActive(false);
		}
	}

	public override int Score() {
		return score;
	}

	public float GetGameTime() {
		return time;
	}

	/// <summary>
	/// Null, empty or unknown IDs fall back to Item1.
	/// </summary>
	public override void ShopItemActive(string itemID) {
		if(string.IsNullOrEmpty(itemID) || itemID.CompareTo("shopitem1") == 0) {
			SetOutfit(EOutfit.Item1);
		} else if(itemID.CompareTo("shopitem2") == 0) {
			SetOutfit(EOutfit.Item2);
		} else if(itemID.CompareTo("shopitem3") == 0) {
			SetOutfit(EOutfit.Item3);
		} else if(itemID.CompareTo("shopitem4") == 0) {
			SetOutfit(EOutfit.Item4);
		} else if(itemID.CompareTo("shopitem5") == 0) {
			SetOutfit(EOutfit.Item5);
		} else if(itemID.CompareTo("shopitem6") == 0) {
			SetOutfit(EOutfit.Item6);
		} else if(itemID.CompareTo("shopitem7") == 0) {
			SetOutfit(EOutfit.Item7);
		} else if(itemID.CompareTo("shopitem8") == 0) {
			SetOutfit(EOutfit.Item8);
		} else if(itemID.CompareTo("shopitem9") == 0) {
			SetOutfit(EOutfit.Item9);
		} else {
			SetOutfit(EOutfit.Item1);
		}
	}

	private void SetOutfit(EOutfit newOutfit) {
		// An out-of-range or null entry passes null, so SetOutfitTexture keeps the current texture
		// while SetOutfitHair removes all hair.
		playerRunner.SetOutfitTexture(outfitTextures.Length > (int)newOutfit && outfitTextures[(int)newOutfit] != null ? outfitTextures[(int)newOutfit] : null);
		playerRunner.SetOutfitHair(hair.Length > (int)newOutfit && hair[(int)newOutfit] != null ? hair[(int)newOutfit] : null);
	}

	public override bool IsGameOver() {
		return state == EState.End;
	}

	public float Difficulty() {
		// Clamped to 0..1: with maxDifficultDist 500, a score of 750 still gives 1.
		return Mathf.Clamp((float)score / (float)maxDifficultDist, 0, 1);
	}

}
