/*
 * Base for the game scene that GameControllerScript drives: it holds the scene state and gives
 * neutral defaults, with a score of 0, no game over and nothing to clear up.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSceneBaseScript : MonoBehaviour {
    public enum EState {
        Invalid,
        Setup,
        IntroOnStart,
        Intro,
        Start,
        Normal,
        End
    };

    protected EState state;

    void Start () {
    }

    void Update () {
    }

    /// <summary>
    /// Does not store newState, so an override must set state for GetState and GamePrematureEnd to
    /// see the change.
    /// </summary>
    public virtual void SetState (EState newState) {

    }

    public EState GetState () {
        return state;
    }

    public virtual int Score () {
        return 0;
    }

    public virtual bool IsGameOver () {
        return false;
    }

    public virtual bool IsClearingUp () {
        return false;
    }

    public virtual void ShopItemActive (string itemID) {
        
    }
    /// <summary>
    /// Does nothing once state is End; the controller calls this on every frame past the time
    /// limit.
    /// </summary>
    public virtual void GamePrematureEnd () {
        if (state != EState.End) {
            SetState(EState.End);
        }
    }

    public virtual void SetSkillzParams (Dictionary<string, string> parameters) {
        // do nothing
    }
}
