// Stand-in for UnityEngine (Unity's engine API): the player loop, scene loading (SceneManager) and the host API. Not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // ---- state ----
        internal static readonly List<GameObject> liveObjects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(string name, Action build)> buildScenes = new List<(string, Action)>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static SceneData activeScene;
        internal static SceneData buildingScene;
        internal static SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad", -1);
        internal static int creatingAsset;
        internal static int deferActivation;
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<Action> pendingSceneOps = new List<Action>();
        static float fixedAccumulator;

        public static bool quitRequested { get; internal set; }
        public static Action<string> output = Console.WriteLine;
        // Exceptions thrown by scripts (logged as Unity does, and kept here for tests).
        public static readonly List<Exception> exceptions = new List<Exception>();

        public static void Print(string line) { output?.Invoke(line); }

        // ---- build settings and assets ----
        public static void RegisterScene(string name, Action build) { buildScenes.Add((name, build)); }

        public static GameObject CreatePrefab(string name, Action<GameObject> build)
        {
            creatingAsset++;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            }
            finally { creatingAsset--; }
        }

        // ---- frame loop ----
        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds * 60f);
            for (int i = 0; i < frames && !quitRequested; i++) Step();
        }

        public static void Step()
        {
            // Every frame here lasts exactly 1/60 s, so Run(1) steps 60 frames, whereas in Unity
            // frame time varies with the device.
            Time.BeginFrame(1f / 60f);
            Input.BeginFrame();
            foreach (Action op in pendingSceneOps.ToArray()) { pendingSceneOps.Remove(op); op(); }

            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started && mb.awoken && Runnable(mb)) { mb.started = true; Messages.Send(mb, "Start", null, false); }

            fixedAccumulator += Time.deltaTime;
            // This loop runs as many fixed steps as the accumulated time allows, with no cap like
            // Unity's Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Call("FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                finally { Time.inFixedStep = false; }
            }

            Call("Update");
            foreach (Coroutine co in coroutines.ToArray())
                if (co.Ready()) co.Advance();
            coroutines.RemoveAll(c => c.finished);
            Call("LateUpdate");

            foreach (var entry in destroyQueue.ToArray())
                if (entry.at <= Time.time) { destroyQueue.Remove(entry); DestroyNow(entry.obj); }
            liveObjects.RemoveAll(g => g.destroyed);
        }

        static bool Runnable(MonoBehaviour mb) { return !mb.destroyed && mb.enabledFlag && mb.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in liveObjects.ToArray())
                if (!go.destroyed)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && Runnable(mb)) Messages.Send(mb, message, null, false);
        }

        // Sends a message (e.g. OnApplicationPause, true) to every live behaviour, as the player does.
        public static void Broadcast(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.destroyed && mb.awoken) Messages.Send(mb, message, arg, arg != null);
        }

        internal static void ReportException(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- activation: Awake / OnEnable / OnDisable ----
        internal static SceneData SceneForNewObjects()
        {
            if (buildingScene != null) return buildingScene;
            if (activeScene == null)
            {
                activeScene = new SceneData("", -1) { loaded = true };
                loadedScenes.Add(activeScene);
            }
            return activeScene;
        }

        internal static void Activate(Component c)
        {
            GameObject go = c.gameObject;
            if (c.destroyed || go == null || go.isAsset) return;
            if (deferActivation > 0) { go.activationPending = true; return; }
            bool active = go.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                c.EngineAwake();
                if (c is MonoBehaviour mb) Messages.Send(mb, "Awake", null, false);
            }
            if (c.destroyed || !c.awoken) return;
            bool on = go.activeInHierarchy && c.isBehaviourEnabled;
            if (on == c.enableNotified) return;
            c.enableNotified = on;
            c.EngineEnable(on);
            if (c is MonoBehaviour m)
            {
                if (!on && !go.activeInHierarchy) m.StopAllCoroutines();
                Messages.Send(m, on ? "OnEnable" : "OnDisable", null, false);
            }
        }

        internal static void RefreshActivation(GameObject go)
        {
            if (go.isAsset) return;
            foreach (GameObject g in go.SelfAndDescendants(true).ToArray())
                foreach (Component c in g.components.ToArray()) Activate(c);
        }

        internal static void ActivateCreated(IEnumerable<GameObject> created)
        {
            if (deferActivation > 0)
            {
                foreach (GameObject go in created) go.activationPending = !go.isAsset;
                return;
            }
            foreach (GameObject go in created.ToArray())
            {
                go.activationPending = false;
                if (!go.destroyed) foreach (Component c in go.components.ToArray()) Activate(c);
            }
        }

        static void RunDeferred()
        {
            // Here Awake and OnEnable run in creation order once the whole scene is built; Unity
            // gives no guaranteed Awake order between objects.
            ActivateCreated(liveObjects.Where(g => g.activationPending).ToList());  // in creation order
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float at)
        {
            if (!destroyQueue.Any(e => ReferenceEquals(e.obj, obj))) destroyQueue.Add((obj, at));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (GameObject g in go.SelfAndDescendants(true).Reverse().ToArray())
                {
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                    g.destroyed = true;
                }
                go.transform.AttachTo(null);
                liveObjects.RemoveAll(g => g.destroyed);
            }
            else if (obj is Component comp)
            {
                // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses
                // and logs an error telling the caller to destroy the GameObject instead.
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.enableNotified)
            {
                c.enableNotified = false;
                c.EngineEnable(false);
                if (c is MonoBehaviour m) Messages.Send(m, "OnDisable", null, false);
            }
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.awoken) Messages.Send(mb, "OnDestroy", null, false);
            }
            c.destroyed = true;
        }

        // ---- scenes ----
        internal static AsyncOperation QueueLoad(int buildIndex, LoadSceneMode mode)
        {
            if (buildIndex < 0 || buildIndex >= buildScenes.Count)
            {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            pendingSceneOps.Add(() => { LoadNow(buildIndex, mode); op.Complete(); });
            return op;
        }

        internal static AsyncOperation QueueUnload(SceneData scene)
        {
            var op = new AsyncOperation();
            pendingSceneOps.Add(() => { UnloadNow(scene); op.Complete(); });
            return op;
        }

        static void LoadNow(int buildIndex, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in loadedScenes.ToArray()) UnloadNow(s);
            var scene = new SceneData(buildScenes[buildIndex].name, buildIndex);
            loadedScenes.Add(scene);
            if (mode == LoadSceneMode.Single || activeScene == null) activeScene = scene;
            SceneData previous = buildingScene;
            buildingScene = scene;
            deferActivation++;
            try { buildScenes[buildIndex].build?.Invoke(); }
            catch (Exception e) { ReportException(e); }
            finally { deferActivation--; buildingScene = previous; }
            scene.loaded = true;
            if (deferActivation == 0) RunDeferred();
        }

        static void UnloadNow(SceneData scene)
        {
            foreach (GameObject go in liveObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null && go.ownScene == scene) DestroyNow(go);
            scene.loaded = false;
            loadedScenes.Remove(scene);
            if (activeScene == scene) activeScene = loadedScenes.FirstOrDefault();
        }

        // ---- reset (tests) ----
        public static void Reset()
        {
            foreach (GameObject go in liveObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            liveObjects.Clear();
            coroutines.Clear();
            buildScenes.Clear();
            loadedScenes.Clear();
            activeScene = buildingScene = null;
            dontDestroyScene = new SceneData("DontDestroyOnLoad", -1);
            creatingAsset = deferActivation = 0;
            destroyQueue.Clear();
            pendingSceneOps.Clear();
            fixedAccumulator = 0f;
            quitRequested = false;
            exceptions.Clear();
            Time.ResetClock();
            Input.ResetState();
            PlayerPrefs.Unload();
            Physics.ResetState();
            Debug.ResetState();
            AudioListener.pause = false;
            AndroidJavaObject.calls.Clear();
            Font.ResetEvents();
        }
    }

    internal sealed class SceneData
    {
        public readonly string name;
        public readonly int buildIndex;
        public bool loaded;
        public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// This stub's Scene has only isLoaded and IsValid, unlike Unity's, which also offers name,
    /// buildIndex, GetRootGameObjects and more.
    /// </summary>
    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public bool isLoaded { get { return data != null && data.loaded; } }
        public bool IsValid() { return data != null; }
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings { get { return EngineHost.buildScenes.Count; } }

        static int IndexOf(string name)
        {
            int i = EngineHost.buildScenes.FindIndex(s => s.name == name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { EngineHost.QueueLoad(sceneBuildIndex, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return EngineHost.QueueLoad(sceneBuildIndex, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return EngineHost.QueueLoad(IndexOf(sceneName), mode); }

        public static AsyncOperation UnloadSceneAsync(Scene scene) { return scene.IsValid() ? EngineHost.QueueUnload(scene.data) : null; }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            EngineHost.activeScene = scene.data;
            return true;
        }
        public static Scene GetSceneByName(string name) { return new Scene(EngineHost.loadedScenes.FirstOrDefault(s => s.name == name)); }
        public static Scene GetSceneByBuildIndex(int index) { return new Scene(EngineHost.loadedScenes.FirstOrDefault(s => s.buildIndex == index)); }
    }
}
