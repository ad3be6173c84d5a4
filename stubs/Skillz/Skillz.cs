// Stand-in for the Skillz SDK (a tournament service): plain; launching calls the registered delegate back and
// begins a match; scores are printed; after the final score the match completes and the next begins.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SkillzSDK
{
    /// <summary>
    /// Only Sandbox is offered here; the Skillz SDK's Environment also has Production.
    /// </summary>
    public enum Environment { Sandbox }

    public class Match
    {
        public int ID;
        public Dictionary<string, string> GameParams = new Dictionary<string, string>();
    }

    // Sits on the delegate's game object: gives the SDK its game and the object whose delegates it calls.
    public class SkillzDelegateInit : MonoBehaviour
    {
        public int GameID;
        public Environment SkillzEnvironment;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            SkillzCrossPlatform.Register(this);
        }
    }

    public abstract class SkillzDelegateBase : MonoBehaviour
    {
        public virtual void OnSkillzWillExit() { }
        public virtual void OnSkillzWillLaunch() { }
        public virtual void OnSkillzLaunchCompleted() { }
        public virtual void OnTournamentAborted() { }
    }

    public abstract class SkillzDelegateStandard : SkillzDelegateBase
    {
        public virtual void OnTournamentWillBegin(Match match) { }
        public virtual void OnTournamentCompleted() { }
    }

    public static class SkillzCrossPlatform
    {
        static SkillzDelegateInit registered;
        static int matchCount;

        static Match currentMatch;
        // The tournament's game parameters, as set in the Skillz developer console.
        static readonly Dictionary<string, string> gameParams = new Dictionary<string, string> { { "mode", "standard" } };

        internal static void Register(SkillzDelegateInit init)
        {
            registered = init;
        }

        static void Print(string line)
        {
            EngineHost.Print("[skillz] " + line);
        }

        static IEnumerable<T> Delegates<T>() where T : SkillzDelegateBase
        {
            return registered != null ? registered.GetComponents<SkillzDelegateBase>().OfType<T>().ToArray() : new T[0];
        }

        public static void LaunchSkillz()
        {
            if (registered == null)
            {
                Print("launch: no SkillzDelegateInit");
                return;
            }
            Print("launch (game " + registered.GameID + ", " + registered.SkillzEnvironment + ")");
            foreach (SkillzDelegateBase d in Delegates<SkillzDelegateBase>()) d.OnSkillzWillLaunch();
            registered.StartCoroutine(Launching());
        }

        // The next frames: Skillz's screens, then a match (not inside the caller's call).
        static IEnumerator Launching()
        {
            yield return null;
            foreach (SkillzDelegateBase d in Delegates<SkillzDelegateBase>()) d.OnSkillzLaunchCompleted();
            yield return null;
            BeginMatch();
        }

        static void BeginMatch()
        {
            matchCount++;
            currentMatch = new Match { ID = matchCount, GameParams = new Dictionary<string, string>(gameParams) };
            Print("match " + matchCount + " begins {" + string.Join(", ", gameParams.Select(p => p.Key + "=" + p.Value)) + "}");
            foreach (SkillzDelegateStandard d in Delegates<SkillzDelegateStandard>()) d.OnTournamentWillBegin(currentMatch);
        }

        public static void UpdatePlayersCurrentScore(int score)
        {
            Print("score " + score);
        }

        public static void ReportFinalScore(int score)
        {
            Print("final score " + score + (currentMatch != null ? " (match " + currentMatch.ID + ")" : ""));
            if (currentMatch != null && registered != null)
            {
                registered.StartCoroutine(CompleteMatch());
            }
        }

        static IEnumerator CompleteMatch()
        {
            yield return null;
            Print("match " + currentMatch.ID + " completed");
            currentMatch = null;
            foreach (SkillzDelegateStandard d in Delegates<SkillzDelegateStandard>()) d.OnTournamentCompleted();
            yield return null;
            BeginMatch();
        }
    }
}
