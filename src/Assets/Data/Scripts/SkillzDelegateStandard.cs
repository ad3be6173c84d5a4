/*
 * Forwards the SDK's tournament start and completion callbacks to the wrapper singleton, passing
 * the match through.
 */
using UnityEngine;
using SkillzSDK;

public class SkillzDelegateStandardScript : SkillzDelegateStandard {

  public override void OnTournamentWillBegin(Match match) {
    SkillzWrapperScript.instance.OnTournamentWillBegin( match);
  }

  public override void OnTournamentCompleted() {
    SkillzWrapperScript.instance.OnTournamentCompleted();
  }
}
