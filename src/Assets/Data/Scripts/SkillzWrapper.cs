/*
 * Wraps the SDK behind a persistent singleton. Every entry point returns at once when the config's
 * support setting is None. SDK callbacks update skillzActive, start a game with the match's
 * parameters, or end the current game early, and score calls pass straight to the SDK.
 */
using UnityEngine;
using SkillzSDK;

public class SkillzWrapperScript : MonoBehaviour {

  public static SkillzWrapperScript instance {
    get;
    private set;
  }

  public bool skillzActive {
    get;
    private set;
  }

  /// <summary>
  /// The first instance survives scene loads; later copies destroy their own object.
  /// </summary>
  void Awake() {
    if( instance != null) {
      Destroy(this.gameObject);
      return;
    }
    instance = this;
    DontDestroyOnLoad(this.gameObject);

    skillzActive = false;
  }

  void Start() {
   
  }
  
	void Update () {
	
	}

  public void Launch( bool portrait = true) {
    if( ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.None) {
      return;
    }
    SkillzCrossPlatform.LaunchSkillz();
  }

  /// <summary>
  /// skillzActive becomes true here and false again in OnSkillzWillExit, so it marks the span
  /// between the SDK launching and exiting.
  /// </summary>
  public void OnSkillzWillLaunch() {
    if( ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.None) {
      return;
    }
    skillzActive = true;
  }

  public void OnSkillzLaunchCompleted() {
    if( ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.None) {
      return;
    }
  }

  public void OnSkillzWillExit() {
    if( ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.None) {
      return;
    }
    skillzActive = false;
  }

  public void OnTournamentAborted() {
    if( ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.None) {
      return;
    }
    GameSceneScript.instance.GamePrematureEnd();
  }

  /// <summary>
  /// The match parameters are handed to the game scene before StartGame, so the game starts with
  /// them already set.
  /// </summary>
  public void OnTournamentWillBegin( Match match) {
    if( ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.None) {
      return;
    }
    GameSceneScript.instance.SetSkillzParams( match.GameParams);
    GameControllerScript.instance.StartGame();
  }

  /// <summary>
  /// A completed tournament ends the current game through the same early-end path as an aborted
  /// one.
  /// </summary>
  public void OnTournamentCompleted() {
    if( ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.None) {
      return;
    }
    GameSceneScript.instance.GamePrematureEnd();
  }

  public void UpdatePlayerScore( int score) {
    if( ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.None) {
      return;
    }
    SkillzCrossPlatform.UpdatePlayersCurrentScore( score);
  }

  public void FinishTournament( int score) {
    if( ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.None) {
      return;
    }
    SkillzCrossPlatform.ReportFinalScore( score);
  }
}
