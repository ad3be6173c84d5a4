// Stand-in for UnityEngine (Unity's engine API): Camera, audio, Animator, ParticleSystem, renderers, materials, textures, Sprite, Font, UI.Text. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    // Camera: no rendering; the screen/viewport/world maps are plain linear maps (rotation ignored).
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                Camera[] cams = Object.FindObjectsOfType<Camera>().Where(c => c.enabledFlag).ToArray();
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }
        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabledFlag).ToArray(); } }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        float HalfHeight(float z) { return orthographic ? orthographicSize : Math.Abs(z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z);
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - 0.5f) * 2f * h * aspect, c.y + (p.y - 0.5f) * 2f * h, c.z + p.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            float z = w.z - c.z, h = HalfHeight(z);
            return new Vector3((w.x - c.x) / (2f * h * aspect) + 0.5f, (w.y - c.y) / (2f * h) + 0.5f, z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
    }

    // ---- audio: nothing is heard; isPlaying lasts the clip's length of unscaled time ----
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public int samples { get { return (int)(length * frequency); } }
        public AudioClip(string name, float lengthSeconds) { this.name = name; length = lengthSeconds; }
        public static AudioClip Create(string name, float lengthSeconds) { return new AudioClip(name, lengthSeconds); }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip(name, (float)lengthSamples / frequency) { channels = channels, frequency = frequency };
        }
        public bool LoadAudioData() { return true; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool ignoreListenerPause;
        public float spatialBlend;
        public int priority = 128;
        bool playing;
        float playEnd, oneShotEnd;

        public bool isPlaying
        {
            get
            {
                float now = Time.unscaledTime;
                return (playing && clip != null && (loop || now < playEnd)) || now < oneShotEnd;
            }
        }
        public float time { get { return playing && clip != null ? Math.Max(0f, clip.length - (playEnd - Time.unscaledTime)) : 0f; } set { } }

        public void Play()
        {
            playing = true;
            playEnd = Time.unscaledTime + (clip != null ? clip.length : 0f);
        }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { playing = true; playEnd = Time.unscaledTime + delay + (clip != null ? clip.length : 0f); }
        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null) oneShotEnd = Math.Max(oneShotEnd, Time.unscaledTime + oneShot.length);
        }
        public void Stop() { playing = false; oneShotEnd = 0f; }
        public void Pause() { playing = false; }
        public void UnPause() { if (clip != null && Time.unscaledTime < playEnd) playing = true; }

        internal override void EngineEnable(bool on)
        {
            if (on && playOnAwake && clip != null) Play();
            if (!on) Stop();
        }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
        public static float volume = 1f;
    }

    // ---- animation: parameters are kept; a state lasts one second (normalizedTime) ----
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool loop { get; internal set; }
        public int fullPathHash { get { return Animator.StringToHash(stateName ?? ""); } }
        public int shortNameHash { get { return fullPathHash; } }
        public int nameHash { get { return fullPathHash; } }
        public int tagHash { get { return 0; } }
        public bool IsName(string name) { return stateName == name || (stateName != null && stateName.EndsWith("." + name)); }
        public bool IsTag(string tag) { return false; }
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public AnimatorCullingMode cullingMode;
        public AnimatorUpdateMode updateMode;
        string state = "Default";
        float stateStart;

        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }

        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public bool IsParameterSet(string name) { return parameters.ContainsKey(name); }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { state = stateName; stateStart = Time.time - normalizedTime; }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { Play(stateNameHash.ToString(), layer, normalizedTime); }
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = 0f) { Play(stateName, layer, normalizedTime); }
        public void Rebind() { parameters.Clear(); state = "Default"; stateStart = Time.time; }
        public void Update(float deltaTime) { }
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = state, length = 1f, speed = speed, normalizedTime = (Time.time - stateStart) * speed };
        }
        public T GetBehaviour<T>() where T : StateMachineBehaviour { return behaviours.OfType<T>().FirstOrDefault(); }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return behaviours.OfType<T>().ToArray(); }
        /// <summary>Stand-in extra: attach a state machine behaviour (the host's scene builder does this).</summary>
        public void AddBehaviour(StateMachineBehaviour behaviour) { behaviours.Add(behaviour); }

        internal override void EngineEnable(bool on) { if (on) stateStart = Time.time; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    // ---- particles: state only ----
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve startSpeed { get { return system.startSpeedValue; } set { system.startSpeedValue = value; } }
            public float startSpeedMultiplier { get { return system.startSpeedValue.constant; } set { system.startSpeedValue = value; } }
            public bool loop { get { return system.looping; } set { system.looping = value; } }
            public float duration { get { return system.durationValue; } set { system.durationValue = value; } }
            public bool playOnAwake { get { return system.playOnAwake; } set { system.playOnAwake = value; } }
            public float simulationSpeed { get { return system.simulationSpeed; } set { system.simulationSpeed = value; } }
        }

        internal MinMaxCurve startSpeedValue = new MinMaxCurve(5f);
        internal bool looping = true;
        internal float durationValue = 5f;
        internal bool playOnAwake = true;
        internal float simulationSpeed = 1f;
        bool playing, paused;
        float playStart;

        public MainModule main { get { return new MainModule(this); } }
        public float duration { get { return durationValue; } }
        public bool isPlaying { get { return playing && !paused && (looping || Time.time - playStart < durationValue); } }
        public bool isStopped { get { return !isPlaying && !paused; } }
        public bool isPaused { get { return paused; } }
        public int particleCount { get { return isPlaying ? 1 : 0; } }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) { ps.playing = true; ps.paused = false; ps.playStart = Time.time; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = ps.paused = false; }
        public void Pause(bool withChildren = true) { foreach (ParticleSystem ps in Systems(withChildren)) ps.paused = true; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { }
        public bool IsAlive(bool withChildren = true) { return Systems(withChildren).Any(ps => ps.isPlaying); }
        public void Emit(int count) { }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }

        internal override void EngineEnable(bool on) { if (on && playOnAwake) Play(false); else if (!on) Stop(false); }
    }

    // ---- renderers, meshes, materials ----
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = Vector2.one;
        public int renderQueue = 2000;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader; color = source.color; mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
            properties = new Dictionary<string, object>(source.properties);
        }
        public void SetColor(string prop, Color value) { if (prop == "_Color") color = value; else properties[prop] = value; }
        public Color GetColor(string prop) { return prop == "_Color" ? color : properties.TryGetValue(prop, out object v) ? (Color)v : Color.black; }
        public void SetFloat(string prop, float value) { properties[prop] = value; }
        public float GetFloat(string prop) { return properties.TryGetValue(prop, out object v) ? (float)v : 0f; }
        public void SetInt(string prop, int value) { properties[prop] = value; }
        public void SetTexture(string prop, Texture value) { if (prop == "_MainTex") mainTexture = value; else properties[prop] = value; }
        public Texture GetTexture(string prop) { return prop == "_MainTex" ? mainTexture : properties.TryGetValue(prop, out object v) ? (Texture)v : null; }
        public void SetTextureOffset(string prop, Vector2 offset) { if (prop == "_MainTex") mainTextureOffset = offset; else properties[prop + "_ST"] = offset; }
        public Vector2 GetTextureOffset(string prop) { return prop == "_MainTex" ? mainTextureOffset : properties.TryGetValue(prop + "_ST", out object v) ? (Vector2)v : Vector2.zero; }
        public void SetTextureScale(string prop, Vector2 scale) { if (prop == "_MainTex") mainTextureScale = scale; }
        public bool HasProperty(string prop) { return prop == "_Color" || prop == "_MainTex" || properties.ContainsKey(prop); }
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }

    public class Renderer : Component
    {
        internal Material[] sharedMaterialList = new Material[0];
        bool instanced;
        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

        public Material sharedMaterial
        {
            get { return sharedMaterialList.Length > 0 ? sharedMaterialList[0] : null; }
            set { sharedMaterialList = new[] { value }; instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])sharedMaterialList.Clone(); } set { sharedMaterialList = (Material[])value.Clone(); instanced = false; } }
        // as in Unity, touching .material(s) gives this renderer its own copies
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterialList = new[] { value }; instanced = true; }
        }
        public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterialList = (Material[])value.Clone(); instanced = true; } }
        void Instance()
        {
            if (instanced) return;
            if (sharedMaterialList.Length == 0) sharedMaterialList = new[] { new Material((Shader)null) { name = "Default-Material" } };
            sharedMaterialList = sharedMaterialList.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            instanced = true;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public bool updateWhenOffscreen;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public int vertexCount { get { return vertices.Length; } }
        public Bounds bounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    // ---- textures and sprites (no pixels; a PNG's size is read from its IHDR header) ----
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        protected int texWidth, texHeight;
        public virtual int width { get { return texWidth; } set { texWidth = value; } }
        public virtual int height { get { return texHeight; } set { texHeight = value; } }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format = TextureFormat.RGBA32;
        byte[] encoded;

        public Texture2D(int width, int height) { texWidth = width; texHeight = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }

        internal static bool ReadPngSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (!ReadPngSize(data, out int w, out int h)) { texWidth = texHeight = 8; encoded = null; return false; }
            texWidth = w; texHeight = h; encoded = (byte[])data.Clone();
            return true;
        }
        public bool LoadRawTextureData(byte[] data) { return true; }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public void SetPixel(int x, int y, Color c) { encoded = null; }
        public Color GetPixel(int x, int y) { return Color.white; }
        public void SetPixels(Color[] colors) { encoded = null; }
        public Color[] GetPixels() { return Enumerable.Repeat(Color.white, texWidth * texHeight).ToArray(); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { encoded = null; }
        public bool Resize(int w, int h) { texWidth = w; texHeight = h; encoded = null; return true; }

        // the loaded PNG, or a minimal valid white PNG of this size
        public byte[] EncodeToPNG()
        {
            if (encoded != null) return (byte[])encoded.Clone();
            int w = Math.Max(1, texWidth), h = Math.Max(1, texHeight);
            var raw = new MemoryStream();
            for (int y = 0; y < h; y++) { raw.WriteByte(0); for (int x = 0; x < w * 4; x++) raw.WriteByte(255); }
            var z = new MemoryStream();
            using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            WriteBE(ihdr, 0, w); WriteBE(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        public byte[] EncodeToJPG(int quality = 75) { return EncodeToPNG(); }

        static void WriteBE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[4]; WriteBE(head, 0, data.Length); s.Write(head, 0, 4);
            byte[] typeAndData = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(typeAndData, 0, typeAndData.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteBE(head, 0, (int)~crc); s.Write(head, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { texWidth = width; texHeight = height; }
        public static RenderTexture active;
    }

    public enum SpriteMeshType { FullRect, Tight }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            return Create(texture, rect, pivot, pixelsPerUnit);
        }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Font : Object
    {
        public static event Action<Font> textureRebuilt;
        internal static void ResetEvents() { textureRebuilt = null; }
        /// <summary>Stand-in extra: raise textureRebuilt as the engine does after RequestCharactersInTexture grows the atlas.</summary>
        public static void RaiseTextureRebuilt(Font font) { textureRebuilt?.Invoke(font); }

        public Material material;
        public int fontSize = 16;
        public bool dynamic = true;
        public Font() { }
        public Font(string name) { this.name = name; }
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        public bool HasCharacter(char c) { return true; }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.UI
{


    // uGUI's Text: a MonoBehaviour keeping its text and look.
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool supportRichText = true;
    }
}
