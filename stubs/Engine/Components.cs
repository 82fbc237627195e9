// Stand-in for the Unity engine: rendering, audio, animation and input components. Rendering, audio and input are not simulated; these hold their values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox, SolidColor, Depth, Nothing }
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f, farClipPlane = 1000;
        public bool orthographic;
        public float orthographicSize = 5;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor;
        public CameraClearFlags clearFlags;
        public RenderTexture targetTexture;
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// Returns any Camera in the scene, unlike Unity, which returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        /// <summary>
        /// Always the same camera as main here, unlike Unity, where current is the camera being
        /// rendered and is null outside rendering.
        /// </summary>
        public static Camera current => main;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        /// <summary>Pinhole projection on the camera's transform and field of view.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            // Ignores orthographic, the clip planes and targetTexture and always divides by depth
            // over the full Screen size, unlike Unity, which projects through the camera's own
            // projection and pixel rect.
            var l = transform.InverseTransformPoint(p);
            var f = Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            if (Mathf.Abs(l.z) < 1e-6f) l.z = 1e-6f;
            return new Vector3(Screen.width / 2f + l.x * f / l.z, Screen.height / 2f + l.y * f / l.z, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var f = Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return transform.TransformPoint(new Vector3((s.x - Screen.width / 2f) * s.z / f, (s.y - Screen.height / 2f) * s.z / f, s.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
        public Ray ScreenPointToRay(Vector3 s) => new Ray(transform.position, ScreenToWorldPoint(new Vector3(s.x, s.y, 1)) - transform.position);
        public Ray ViewportPointToRay(Vector3 v) => ScreenPointToRay(new Vector3(v.x * Screen.width, v.y * Screen.height, 0));
        /// <summary>
        /// Draws nothing, unlike Unity, which renders the camera when this is called.
        /// </summary>
        public void Render() { }
    }
    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1, range = 10, spotAngle = 30, shadowStrength = 1;
        public LightType type;
        public LightShadows shadows;
        public int cullingMask = -1;
    }
    public enum ShadowCastingMode { Off, On }
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] mats = { new Material() };
        /// <summary>
        /// The getter returns the same instance as sharedMaterial, unlike Unity, where material
        /// gives the renderer its own copy.
        /// </summary>
        public Material material { get => mats[0]; set => mats[0] = value; }
        public Material sharedMaterial { get => mats[0]; set => mats[0] = value; }
        public Material[] materials { get => mats; set => mats = value; }
        public Material[] sharedMaterials { get => mats; set => mats = value; }
        /// <summary>
        /// A box at the transform's position sized by its lossy scale, unlike Unity, whose bounds
        /// enclose the rendered geometry in world space.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        /// <summary>
        /// True whenever the renderer is enabled and active, unlike Unity, where it means the
        /// renderer is seen by some camera.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public bool receiveShadows;
        public int sortingOrder;
        public ShadowCastingMode shadowCastingMode;
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; public bool flipX, flipY; }
    public class LineRenderer : Renderer
    {
        public int positionCount;
        public float startWidth, endWidth;
        public Color startColor, endColor;
        public bool useWorldSpace = true;
        readonly Dictionary<int, Vector3> points = new Dictionary<int, Vector3>();
        public void SetPosition(int i, Vector3 p) => points[i] = p;
        public Vector3 GetPosition(int i) => points.TryGetValue(i, out var p) ? p : Vector3.zero;
        public void SetPositions(Vector3[] ps) { positionCount = ps.Length; for (int i = 0; i < ps.Length; i++) points[i] = ps[i]; }
    }
    public class TrailRenderer : Renderer { public float time = 1; public bool emitting = true; public void Clear() { } }
    public class MeshFilter : Component { public Mesh mesh = new Mesh(); public Mesh sharedMesh { get => mesh; set => mesh = value; } }
    public class LODGroup : Component { public bool enabled = true; }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, spatialBlend, minDistance = 1, maxDistance = 500, time, dopplerLevel = 1, priority;
        public bool loop, mute, playOnAwake = true, isPlaying;
        public AudioRolloffMode rolloffMode;
        /// <summary>
        /// isPlaying becomes true even with no clip and stays true until Stop or Pause, unlike
        /// Unity, where nothing plays without a clip and isPlaying turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null || true;
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float d) => Play();
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float v) { }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;
        public static void PlayClipAtPoint(AudioClip c, Vector3 p) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 p, float v) { }
    }
    public class AudioListener : Behaviour { public static float volume { get; set; } = 1; public static bool pause { get; set; } }

    public enum WrapMode { Once, Loop, PingPong, Default, ClampForever }
    public class AnimationState { public float time, speed = 1, normalizedTime, length = 1, weight; public string name; public bool enabled; public WrapMode wrapMode; }
    public class AnimationClip : Object { public float length = 1; public WrapMode wrapMode; }
    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playing;
        public AnimationState this[string n] { get { if (!states.TryGetValue(n, out var s)) states[n] = s = new AnimationState { name = n }; return s; } }
        public bool isPlaying => playing != null;
        public bool Play() { playing = clip?.name ?? ""; return true; }
        public bool Play(string n) { playing = n; return true; }
        public void CrossFade(string n) => playing = n;
        public void CrossFade(string n, float t) => playing = n;
        public void Stop() => playing = null;
        public void Stop(string n) => playing = null;
        public void Rewind() { }
        public void Sample() { }
        public bool IsPlaying(string n) => playing == n;
        public IEnumerator GetEnumerator() => states.Values.GetEnumerator();
        public int GetClipCount() => states.Count;
    }
    public class RuntimeAnimatorController : Object { }
    public struct AnimatorStateInfo { public float normalizedTime, length; public bool IsName(string n) => false; }
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> p = new Dictionary<string, object>();
        public float speed = 1;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public void SetTrigger(string n) => p[n] = true;
        public void ResetTrigger(string n) => p.Remove(n);
        public void SetBool(string n, bool v) => p[n] = v;
        public bool GetBool(string n) => p.TryGetValue(n, out var v) && v is bool b && b;
        public void SetFloat(string n, float v) => p[n] = v;
        public float GetFloat(string n) => p.TryGetValue(n, out var v) && v is float f ? f : 0;
        public void SetInteger(string n, int v) => p[n] = v;
        public int GetInteger(string n) => p.TryGetValue(n, out var v) && v is int i ? i : 0;
        public void Play(string n) => p["$state"] = n;
        public void Play(string n, int layer) => Play(n);
        public void Play(string n, int layer, float t) => Play(n);
        public void CrossFade(string n, float t) => Play(n);
        public void Rebind() => p.Clear();
        public void Update(float dt) { }
        /// <summary>
        /// Always reports a finished state of length 1, and IsName is always false, unlike Unity,
        /// which reports the layer's actual state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { normalizedTime = 1, length = 1 };
        /// <summary>
        /// Uses string.GetHashCode, which .NET does not promise to keep the same between runs,
        /// unlike Unity's hash, which is stable for a given name.
        /// </summary>
        public static int StringToHash(string n) => n.GetHashCode();
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve startLifetime { get => ps.lifetime; set => ps.lifetime = value; }
            public MinMaxCurve startSize { get => ps.size; set => ps.size = value; }
            public MinMaxCurve startSpeed { get => ps.speed; set => ps.speed = value; }
            public MinMaxGradient startColor { get => ps.color; set => ps.color = value; }
            /// <summary>
            /// duration lives only in this struct copy, and main builds a new copy on each read, so
            /// a value set through main is lost. This differs from Unity, whose module setters
            /// write to the system. simulationSpeed and the emission rateOverTime behave the same
            /// way.
            /// </summary>
            public float duration { get; set; }
            public bool loop { get => ps.looping; set => ps.looping = value; }
            public float simulationSpeed { get; set; }
        }
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.emitting; set => ps.emitting = value; }
            public MinMaxCurve rateOverTime { get; set; }
        }
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax;
            public MinMaxCurve(float c) { constant = constantMin = constantMax = c; }
            public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color c) { color = c; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        }
        internal MinMaxCurve lifetime = 1, size = 1, speed = 1;
        internal MinMaxGradient color = Color.white;
        internal bool looping, emitting;
        public MainModule main => new MainModule { ps = this };
        public EmissionModule emission => new EmissionModule { ps = this };
        public bool isPlaying => emitting;
        public bool isStopped => !emitting;
        public float startLifetime { get => lifetime.constant; set => lifetime = value; }
        public float startSize { get => size.constant; set => size = value; }
        public Color startColor { get => color.color; set => color = value; }
        public bool loop { get => looping; set => looping = value; }
        public void Play() => emitting = true;
        public void Play(bool withChildren) => emitting = true;
        public void Stop() => emitting = false;
        public void Stop(bool withChildren) => emitting = false;
        /// <summary>
        /// Pausing clears emitting, so isStopped turns true, unlike Unity, where a paused system
        /// reports isPaused and not isStopped.
        /// </summary>
        public void Pause() => emitting = false;
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
    }

    public enum KeyCode { None, Escape, Space, Return, Backspace, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0, Mouse1 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public int fingerId; public Vector2 position, deltaPosition; public TouchPhase phase; }
    /// <summary>No touches, keys or axes: input is not simulated.</summary>
    public static class Input
    {
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int i) => default;
        public static bool GetKey(KeyCode k) => false;
        public static bool GetKeyDown(KeyCode k) => false;
        public static bool GetKeyUp(KeyCode k) => false;
        public static bool GetKey(string k) => false;
        public static bool GetKeyDown(string k) => false;
        public static bool GetMouseButton(int b) => false;
        public static bool GetMouseButtonDown(int b) => false;
        public static bool GetMouseButtonUp(int b) => false;
        public static bool GetButton(string b) => false;
        public static bool GetButtonDown(string b) => false;
        public static float GetAxis(string a) => 0;
        public static float GetAxisRaw(string a) => 0;
        public static Vector3 mousePosition => Vector3.zero;
        public static Vector3 acceleration => Vector3.zero;
        public static bool multiTouchEnabled { get; set; }
    }

    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum ShadowQuality { Disable, HardOnly, All }
    public static class QualitySettings
    {
        public static string[] names => new[] { "Low", "Medium", "High" };
        public static int GetQualityLevel() => level;
        static int level = 2;
        public static void SetQualityLevel(int l) => level = l;
        public static void SetQualityLevel(int l, bool apply) => level = l;
        public static ShadowResolution shadowResolution { get; set; }
        public static ShadowQuality shadows { get; set; }
        public static float shadowDistance { get; set; } = 50;
        public static int masterTextureLimit { get; set; }
        public static float lodBias { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }
        public static int pixelLightCount { get; set; }
    }
    public static class SystemInfo
    {
        public static int graphicsMemorySize => 2048;
        public static int systemMemorySize => 4096;
        public static string deviceModel => "Host";
        public static string deviceUniqueIdentifier => "host-device";
        public static string operatingSystem => "Linux";
        public static int processorCount => Environment.ProcessorCount;
        public static string graphicsDeviceName => "None";
    }
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 c, float r) { }
        public static void DrawWireSphere(Vector3 c, float r) { }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawCube(Vector3 c, Vector3 s) { }
        public static void DrawWireCube(Vector3 c, Vector3 s) { }
    }
    public static class Handheld { public static void Vibrate() { } }

    public interface ILocalUser { string userName { get; } string id { get; } bool authenticated { get; } }
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public string userName => Environment.GetEnvironmentVariable("GAME_PLAYER_NAME") ?? "";
            public string id => Environment.GetEnvironmentVariable("GAME_PLAYER_ID") ?? "";
            public bool authenticated => !string.IsNullOrEmpty(id);
        }
        public static ILocalUser localUser { get; } = new LocalUser();
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int GetMask(params string[] names) { int m = 0; foreach (var n in names) { var l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
        public static int NameToLayer(string n) => Array.IndexOf(Layers, n);
        public static string LayerToName(int l) => l >= 0 && l < Layers.Length ? Layers[l] : "";
        internal static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "Tank", "Enemy", "Building", "Tree", "Bullet", "Collectable", "Border" };
    }
}
