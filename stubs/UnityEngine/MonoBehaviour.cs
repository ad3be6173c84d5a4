// Stand-in for UnityEngine (Unity's engine API): MonoBehaviour, messages by name, coroutines and yield instructions. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineHost.coroutines.Add(co);
            co.Advance();
            return co;
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in EngineHost.coroutines.Where(c => c.owner == this).ToArray()) co.Stop();
        }
    }

    // Messages (Awake, Update, OnCollisionEnter, SendMessage targets...) are found by name, any visibility, inherited too.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // argCount -1: a method with 0 or 1 parameter (SendMessage); 0 or 1: exactly that many (1 allows 0 as Unity does)
        public static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo[] candidates = t.GetMethods(All).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == Math.Max(argCount, 0))
                     ?? candidates.FirstOrDefault(m => m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        public static bool Send(MonoBehaviour target, string name, object arg, bool hasArgSlot)
        {
            MethodInfo m = Find(target.GetType(), name, arg != null ? 1 : (hasArgSlot ? -1 : 0));
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target.gameObject.activeInHierarchy) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { EngineHost.ReportException(e.InnerException ?? e); }
            catch (ArgumentException e) { EngineHost.ReportException(e); }
            return true;
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < until; } }
    }

    /// <summary>
    /// Only isDone exists here, set through Complete. Unity's AsyncOperation also has progress,
    /// priority, allowSceneActivation and a completed event, and the engine itself marks it done.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone { get { return done; } }
        internal void Complete() { done = true; }
    }

    // A running coroutine: a stack of enumerators and the condition it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        Func<bool> waiting;
        int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
        internal void Stop() { finished = true; stack.Clear(); }

        internal bool Ready()
        {
            if (finished || Time.frameCount <= yieldFrame) return false;
            return waiting == null || !waiting();
        }

        internal void Advance()
        {
            waiting = null;
            while (!finished && stack.Count > 0)
            {
                if (ReferenceEquals(owner, null) || owner.destroyed) { Stop(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineHost.ReportException(e); Stop(); return; }
                if (finished) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                yieldFrame = Time.frameCount;
                switch (y)
                {
                    case null: return;
                    case WaitForSeconds w:
                        float until = Time.time + w.seconds;
                        waiting = () => Time.time < until;
                        return;
                    case Coroutine c: waiting = () => !c.finished; return;
                    case AsyncOperation op: waiting = () => !op.isDone; return;
                    case WWW www: waiting = () => !www.isDone; return;
                    case CustomYieldInstruction cy: waiting = () => cy.keepWaiting; return;
                    case IEnumerator nested: stack.Push(nested); continue;
                    // In Unity, WaitForEndOfFrame resumes late in the same frame, and
                    // WaitForFixedUpdate resumes after the next physics step, which may also fall
                    // within that frame.
                    default: return; // WaitForEndOfFrame, WaitForFixedUpdate and values: next frame
                }
            }
            finished = true;
        }
    }
}
