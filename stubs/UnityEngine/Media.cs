// Stand-in for UnityEngine (Unity's engine API): Camera, audio, Animator, ParticleSystem, renderers, materials, textures, Sprite, Font, UI.Text. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    // Camera: no rendering; the screen/viewport/world maps are plain linear maps (rotation ignored).
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                Camera[] cams = Object.FindObjectsOfType<Camera>().Where(c => c.enabledFlag).ToArray();
                // When no enabled camera is tagged MainCamera, this falls back to the first
                // enabled camera, whereas Unity's Camera.main gives null in that case.
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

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
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
    }

    // ---- audio: nothing is heard; isPlaying lasts the clip's length of unscaled time ----
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public AudioClip(string name, float lengthSeconds) { this.name = name; length = lengthSeconds; }
        public static AudioClip Create(string name, float lengthSeconds) { return new AudioClip(name, lengthSeconds); }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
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

        public void Play()
        {
            playing = true;
            playEnd = Time.unscaledTime + (clip != null ? clip.length : 0f);
        }
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            // volumeScale is ignored in this stub, while Unity multiplies the one-shot's volume by
            // it. Only the latest end time counts: a 2 s one-shot started at t=0 and a 1 s one
            // started at t=0.5 keep isPlaying true until t=2.
            if (oneShot != null) oneShotEnd = Math.Max(oneShotEnd, Time.unscaledTime + oneShot.length);
        }
        public void Stop() { playing = false; oneShotEnd = 0f; }

        internal override void EngineEnable(bool on)
        {
            if (on && playOnAwake && clip != null) Play();
            if (!on) Stop();
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    // ---- animation: parameters are kept; a state lasts one second (normalizedTime) ----
    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1f;
        string state = "Default";
        float stateStart;

        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }

        /// <summary>
        /// Always false in this stub, since no transitions run, whereas Unity reports true while a
        /// layer is blending between states.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // normalizedTime here is the seconds since the last enable times speed, so 2.5 s at
            // speed 2 reads 5. layerIndex is ignored, whereas Unity divides elapsed time by the
            // playing state's length.
            return new AnimatorStateInfo { stateName = state, normalizedTime = (Time.time - stateStart) * speed };
        }

        internal override void EngineEnable(bool on) { if (on) stateStart = Time.time; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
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
            public MinMaxCurve startSpeed { set { system.startSpeedValue = value; } }
            public bool loop { set { system.looping = value; } }
            public float duration { set { system.durationValue = value; } }
        }

        internal MinMaxCurve startSpeedValue = new MinMaxCurve(5f);
        internal bool looping = true;
        internal float durationValue = 5f;
        internal bool playOnAwake = true;
        bool playing, paused;
        float playStart;

        public MainModule main { get { return new MainModule(this); } }
        public bool isPlaying { get { return playing && !paused && (looping || Time.time - playStart < durationValue); } }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) { ps.playing = true; ps.paused = false; ps.playStart = Time.time; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = ps.paused = false; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { }
        public bool IsAlive(bool withChildren = true) { return Systems(withChildren).Any(ps => ps.isPlaying); }

        internal override void EngineEnable(bool on) { if (on && playOnAwake) Play(false); else if (!on) Stop(false); }
    }

    // ---- renderers, meshes, materials ----
    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader; color = source.color; mainTexture = source.mainTexture;
        }
    }

    public class Renderer : Component
    {
        internal Material[] sharedMaterialList = new Material[0];
        bool instanced;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return sharedMaterialList.Length > 0 ? sharedMaterialList[0] : null; }
        }
        // as in Unity, touching .material(s) gives this renderer its own copies
        public Material material { get { Instance(); return sharedMaterial; } }
        void Instance()
        {
            if (instanced) return;
            if (sharedMaterialList.Length == 0) sharedMaterialList = new[] { new Material((Shader)null) { name = "Default-Material" } };
            sharedMaterialList = sharedMaterialList.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            instanced = true;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    // ---- textures and sprites (no pixels; a PNG's size is read from its IHDR header) ----
    public class Texture : Object
    {
        protected int texWidth, texHeight;
        public virtual int width { get { return texWidth; } }
    }

    public class Texture2D : Texture
    {
        byte[] encoded;

        public Texture2D(int width, int height) { texWidth = width; texHeight = height; }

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
            // Only PNG data is recognised here: JPG bytes, which Unity also decodes, fail and
            // leave an 8 by 8 size. markNonReadable is ignored.
            if (!ReadPngSize(data, out int w, out int h)) { texWidth = texHeight = 8; encoded = null; return false; }
            texWidth = w; texHeight = h; encoded = (byte[])data.Clone();
            return true;
        }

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

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // rect, pivot and pixelsPerUnit are ignored in this stub, whereas Unity uses them for
            // the sprite's area within the texture and its size in world units.
            return new Sprite { texture = texture, name = texture != null ? texture.name : "" };
        }
    }

    public enum FontStyle { Normal }

    public class Font : Object
    {
        public static event Action<Font> textureRebuilt;
        internal static void ResetEvents() { textureRebuilt = null; }

        public Font(string name) { this.name = name; }
        /// <summary>
        /// Empty in this stub: no glyphs are added and textureRebuilt is never raised, while Unity
        /// may rebuild the font texture and raise that event.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { On, TwoSided }
}

namespace UnityEngine.UI
{
    // uGUI's Text: a MonoBehaviour keeping its text and look.
    public class Text : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
