/*
 * Forwards the SDK's base lifecycle callbacks (will launch, launch completed, will exit,
 * tournament aborted) unchanged to the wrapper singleton, which holds the state and decides how to
 * react.
 */
using UnityEngine;
using SkillzSDK;

public class SkillzDelegateBaseScript : SkillzDelegateBase {

  public override void OnSkillzWillExit() {
    SkillzWrapperScript.instance.OnSkillzWillExit();
  }

  public override void OnSkillzWillLaunch() {
    SkillzWrapperScript.instance.OnSkillzWillLaunch();
  }

  public override void OnSkillzLaunchCompleted() {
    SkillzWrapperScript.instance.OnSkillzLaunchCompleted();
  }

  public override void OnTournamentAborted() {
    SkillzWrapperScript.instance.OnTournamentAborted();
  }
}
