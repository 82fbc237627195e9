// Stand-in for the Unity engine: Resources (views and assets read from JSON files), object cloning, JsonUtility, PlayerPrefs, Application and Screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        /// <summary>
        /// Create ignores the rect and pivot it is given: every sprite reports a 64 by 64 rect,
        /// pivot (32, 32) and unit bounds, whereas Unity keeps the values passed to Create.
        /// </summary>
        public Rect rect => new Rect(0, 0, 64, 64);
        public Vector2 pivot => new Vector2(32, 32);
        public Bounds bounds => new Bounds(Vector3.zero, Vector3.one);
        public static Sprite Create(Texture2D t, Rect r, Vector2 p) => new Sprite { texture = t, name = t?.name };
    }
    public class Texture : Object
    {
        public virtual int width { get; set; } = 64;
        public virtual int height { get; set; } = 64;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGBA32, RGB24, ARGB32 }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int w, int h) { width = w; height = h; }
        public Texture2D(int w, int h, TextureFormat f, bool mip) { width = w; height = h; }
        /// <summary>
        /// Pixels are not stored: SetPixel does nothing and GetPixel always gives white, unlike
        /// Unity, which reads back the pixels that were set.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { }
        public Color GetPixel(int x, int y) => Color.white;
        public void Apply() { }
        public static Texture2D whiteTexture => new Texture2D(4, 4);
    }
    public class RenderTexture : Texture { }
    public class Cubemap : Texture { }
    /// <summary>
    /// Every clip lasts 1 second unless length is set, unlike Unity, where length is the clip's own
    /// duration.
    /// </summary>
    public class AudioClip : Object { public float length { get; set; } = 1; }
    public class Font : Object { }
    public class Mesh : Object { public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one); }
    public class TextAsset : Object
    {
        public string text { get; internal set; } = "";
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }
    public class Shader : Object
    {
        /// <summary>
        /// Gives a new shader for any name, unlike Unity, which returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { if (source != null) { name = source.name; shader = source.shader; foreach (var p in source.props) props[p.Key] = p.Value; } }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; }
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => props.TryGetValue(n, out var v) && v is Color c ? c : Color.white;
        public void SetFloat(string n, float f) => props[n] = f;
        /// <summary>
        /// Only a stored float is read back, so GetFloat after SetInt on the same name gives 0
        /// here; Unity's SetInt sets a float property, so GetFloat there returns the value.
        /// </summary>
        public float GetFloat(string n) => props.TryGetValue(n, out var v) && v is float f ? f : 0;
        public void SetInt(string n, int i) => props[n] = i;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => props.TryGetValue(n, out var v) ? v as Texture : null;
        public void SetTextureOffset(string n, Vector2 o) => props[n + "_ST"] = o;
        public Vector2 GetTextureOffset(string n) => props.TryGetValue(n + "_ST", out var v) && v is Vector2 o ? o : Vector2.zero;
        public void SetVector(string n, Vector4 v) => props[n] = v;
        /// <summary>
        /// Always true whatever the shader, unlike Unity, which answers from the shader's
        /// properties.
        /// </summary>
        public bool HasProperty(string n) => true;
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
    }

    public class PlayerPrefsException : Exception { public PlayerPrefsException(string m) : base(m) { } }

    /// <summary>Kept as JSON in a file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");
        static Dictionary<string, JsonElement> Data
        {
            get
            {
                if (data != null) return data;
                data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return data;
            }
        }
        static void Put(string key, object v) { Data[key] = JsonSerializer.SerializeToElement(v); Save(); }
        public static void SetInt(string key, int v) => Put(key, v);
        public static void SetFloat(string key, float v) => Put(key, v);
        public static void SetString(string key, string v) => Put(key, v ?? "");
        public static int GetInt(string key, int def = 0) => Data.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (v.TryGetInt32(out var i) ? i : (int)v.GetDouble()) : def;
        public static float GetFloat(string key, float def = 0) => Data.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : def;
        public static string GetString(string key, string def = "") => Data.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : def;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }
        /// <summary>Forgets the values read so far, so that the file is read again (a new launch).</summary>
        public static void Reload() => data = null;
    }

    public enum RuntimePlatform { Android, IPhonePlayer, LinuxPlayer, WindowsEditor, OSXEditor }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public static class Application
    {
        /// <summary>The game's version: the informational version of the game's assembly.</summary>
        public static string version
        {
            get
            {
                var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game");
                var v = asm?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "0.0.0";
                return v.Split('+')[0];
            }
        }
        /// <summary>The data folder: GAME_DATA_DIR, or a folder under the temp folder.</summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "game-data");
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => AppContext.BaseDirectory;
        public static string identifier => "com.game.tanks";
        public static string productName => "Tanks";
        /// <summary>
        /// platform, isMobilePlatform, isEditor and isFocused are fixed, and internetReachability
        /// always reports a local network, instead of being read from the running system as in
        /// Unity.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Starts at 60, unlike Unity's default of -1.
        /// </summary>
        public static int targetFrameRate { get; set; } = 60;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        /// <summary>
        /// Only logs the address instead of opening it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() => EngineLoop.Quit();
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft, LandscapeRight, AutoRotation }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public struct Resolution { public int width, height, refreshRate; }
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 320;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        /// <summary>The folder that holds the JSON files: Resources beside the program.</summary>
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object
        {
            var o = Load(path, typeof(T));
            if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            return o as T;
        }
        /// <summary>
        /// A missing Sprite, Texture2D, Texture, AudioClip or Material gives a blank object named
        /// after the path, unlike Unity, which returns null when no asset is at the path; other
        /// missing types still give null.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue(path, out var hit) && hit != null) return hit;
            Object result = null;
            var json = Path.Combine(Root, path + ".json");
            var txt = Path.Combine(Root, path + ".txt");
            if (typeof(TextAsset).IsAssignableFrom(type) && File.Exists(txt)) result = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(txt) };
            else if (File.Exists(json))
            {
                var node = JsonNode.Parse(File.ReadAllText(json)).AsObject();
                if (node.ContainsKey("components") || node.ContainsKey("children")) result = Views.Build(node);
                else
                {
                    var t = node.ContainsKey("$type") ? Serializer.FindType((string)node["$type"]) : type;
                    var so = (Object)Activator.CreateInstance(t, true);
                    so.name = Path.GetFileName(path);
                    Serializer.Fill(so, node, null);
                    result = so;
                }
            }
            else if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(AudioClip) || type == typeof(Material))
                result = Serializer.Blank(type, Path.GetFileName(path));
            if (result != null) result.resourcePath = path;
            cache[path] = result;
            return result;
        }
        /// <summary>
        /// Always an empty array, unlike Unity, which returns every asset of the type under the
        /// path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        /// <summary>The scene's objects of the type, active or not.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type) =>
            GameObject.all.ToArray().Where(g => !g.destroyed).SelectMany(g => type == typeof(GameObject) ? new Object[] { g } : g.components.ToArray()).Where(type.IsInstanceOfType).ToArray();
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            GameObject.all.ToArray().Where(g => !g.destroyed).SelectMany(g => typeof(T) == typeof(GameObject) ? new Object[] { g } : g.components.ToArray()).OfType<T>().ToArray();
        /// <summary>
        /// Finishes at once and frees nothing, and UnloadAsset does nothing either, unlike Unity,
        /// which releases unused assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
        public static void UnloadAsset(Object o) { }
    }

    /// <summary>Builds views (prefabs) from JSON and makes the engine's scene roots.</summary>
    public static class Views
    {
        /// <summary>Fields that a view sets to null on purpose: they are not filled.</summary>
        internal static readonly HashSet<(object, FieldInfo)> KeptNull = new HashSet<(object, FieldInfo)>();

        /// <summary>The view of a component type, Resources/Views/&lt;type name&gt;, when there is one.</summary>
        public static GameObject ViewOf(Type type) => File.Exists(Path.Combine(Resources.Root, "Views", type.Name + ".json")) ? Resources.Load<GameObject>("Views/" + type.Name) : null;

        /// <summary>Makes a scene root: the component's view, or a new object carrying the component with its fields filled as a view's are.</summary>
        public static T MakeRoot<T>() where T : Component => (T)MakeRoot(typeof(T));
        public static Component MakeRoot(Type type)
        {
            var asset = ViewOf(type) ?? Build(new JsonObject { ["name"] = type.Name, ["components"] = new JsonArray(new JsonObject { ["$type"] = type.FullName }) });
            var go = (GameObject)Object.Instantiate(asset);
            go.name = type.Name;
            go.SetActive(true);
            return go.GetComponentInChildren(type);
        }

        internal static GameObject Build(JsonObject node)
        {
            var refs = new List<(object target, FieldInfo f, string path)>();
            var root = BuildNode(node, null, refs);
            foreach (var group in refs.GroupBy(r => (r.target, r.f)))
            {
                var f = group.Key.f;
                object Resolve(string path, Type type)
                {
                    var t = path == "" ? root.transform : root.transform.Find(path);
                    if (t == null) throw new Exception("No object " + path + " in the view " + root.name);
                    return type == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(type);
                }
                if (f.FieldType.IsArray || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    var et = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
                    var items = group.Select(r => r.path.Split(new[] { ':' }, 2)).OrderBy(p => int.Parse(p[0])).Select(p => Resolve(p[1], et)).ToArray();
                    IList list = f.FieldType.IsArray ? Array.CreateInstance(et, items.Length) : (IList)Activator.CreateInstance(f.FieldType);
                    for (int i = 0; i < items.Length; i++) { if (list is Array a) a.SetValue(items[i], i); else list.Add(items[i]); }
                    f.SetValue(group.Key.target, list);
                }
                else f.SetValue(group.Key.target, Resolve(group.First().path, f.FieldType));
            }
            foreach (var g in root.transform.Walk(true).ToList())
                foreach (var c in g.components.ToList()) AutoFill(c, 0, new HashSet<Type>());
            return root;
        }

        /// <summary>A node is an object with its components and children, or "view": a copy of another view (a nested prefab).</summary>
        static GameObject BuildNode(JsonObject node, Transform parent, List<(object, FieldInfo, string)> refs)
        {
            var go = node["view"] != null ? Cloner.CloneAsset(Resources.Load<GameObject>((string)node["view"])) : new GameObject("GameObject", true);
            if (node["name"] != null || node["view"] == null) go.name = (string)node["name"] ?? "GameObject";
            if (parent != null) go.transform.SetParent(parent, false);
            if (node["active"] != null) go.activeSelfValue = (bool)node["active"];
            if (node["tag"] != null) go.tag = (string)node["tag"];
            if (node["layer"] != null) go.layer = (int)node["layer"];
            if (node["position"] != null) go.transform.localPosition = (Vector3)Serializer.Convert(node["position"], typeof(Vector3), null);
            if (node["rotation"] != null) go.transform.localEulerAngles = (Vector3)Serializer.Convert(node["rotation"], typeof(Vector3), null);
            if (node["scale"] != null) go.transform.localScale = (Vector3)Serializer.Convert(node["scale"], typeof(Vector3), null);
            if (node["components"] is JsonArray comps)
                foreach (JsonObject c in comps)
                {
                    var name = (string)(c["$type"] ?? c["type"]);
                    var type = Serializer.FindType(name) ?? throw new Exception("Unknown component type " + name);
                    // On a nested view, a component of a type that the view has sets fields of that one (a prefab override).
                    var own = node["view"] != null ? go.components.FirstOrDefault(x => x.GetType() == type) : null;
                    var comp = typeof(Transform).IsAssignableFrom(type) ? go.transform : own ?? (Component)Activator.CreateInstance(type, true);
                    if (!(comp is Transform) && own == null) { comp.gameObject = go; go.components.Add(comp); }
                    if (c["enabled"] != null && comp is Behaviour b) b.enabledValue = (bool)c["enabled"];
                    Serializer.Fill(comp, c, refs);
                }
            if (node["children"] is JsonArray kids)
                foreach (JsonObject k in kids) BuildNode(k, go.transform, refs);
            return go;
        }

        /// <summary>Unset serialized fields: components get a child made from the type's view, or a new child carrying the component;
        /// game objects get a new child, art gets a blank placeholder, arrays and classes get empty values.</summary>
        static void AutoFill(Component c, int depth, HashSet<Type> chain)
        {
            if (c is Transform) return;
            chain = new HashSet<Type>(chain) { c.GetType() };
            foreach (var f in Serializer.SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null && !(f.GetValue(c) is Object o && o == null)) { Serializer.Defaults(f.GetValue(c), 0); continue; }
                if (KeptNull.Contains((c, f))) continue;
                var t = f.FieldType;
                // Unlike Unity, where an unassigned object reference stays null, such a field gets
                // a new child object or a copy of the type's view here.
                if ((typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) && depth < 8 && !chain.Contains(t))
                {
                    if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) continue;
                    var view = typeof(Component).IsAssignableFrom(t) ? ViewOf(t) : null;
                    if (view != null)
                    {
                        var copy = Cloner.CloneAsset(view);
                        copy.name = f.Name;
                        copy.transform.SetParent(c.transform, false);
                        f.SetValue(c, copy.GetComponentInChildren(t, true));
                        continue;
                    }
                    var child = new GameObject(f.Name, true);
                    child.transform.SetParent(c.transform, false);
                    if (t == typeof(GameObject)) { f.SetValue(c, child); continue; }
                    var comp = typeof(Transform).IsAssignableFrom(t) ? child.transform : (Component)Activator.CreateInstance(t, true);
                    if (!(comp is Transform)) { comp.gameObject = child; child.components.Add(comp); }
                    f.SetValue(c, comp);
                    AutoFill(comp, depth + 1, chain);
                }
                else f.SetValue(c, Serializer.DefaultValue(t, f.Name));
            }
        }
    }

    /// <summary>Reads and writes field values by name, as the engine's serializer does.</summary>
    public static class Serializer
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        public static Type FindType(string name)
        {
            if (name == null) return null;
            if (types.TryGetValue(name, out var t)) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && !x.IsGenericTypeDefinition && typeof(Object).IsAssignableFrom(x));
                if (t != null) break;
            }
            return types[name] = t;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);

        internal static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
        internal static IEnumerable<FieldInfo> SerializedFields(Type t) => AllFields(t).Where(IsSerialized);

        internal static Object Blank(Type t, string name)
        {
            var o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        static bool IsArt(Type t) => t == typeof(Sprite) || typeof(Texture).IsAssignableFrom(t) || t == typeof(Material) || t == typeof(AudioClip) || t == typeof(Font) || t == typeof(Mesh);

        /// <summary>The value that the engine gives an unset serialized field.</summary>
        internal static object DefaultValue(Type t, string name)
        {
            if (t == typeof(string)) return "";
            // Unlike Unity, an unset art field gets a blank object named after the field instead
            // of null.
            if (IsArt(t)) return Blank(t, name);
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.GetCustomAttribute<SerializableAttribute>() != null && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var v = Activator.CreateInstance(t, true);
                Defaults(v, 1);
                return v;
            }
            return null;
        }

        /// <summary>Fills the unset serialized fields of a plain serializable object.</summary>
        internal static void Defaults(object v, int depth)
        {
            if (v == null || depth > 6 || v is Object) return;
            if (v is IList list) { foreach (var e in list) Defaults(e, depth + 1); return; }
            var t = v.GetType();
            if (!t.IsClass || t == typeof(string) || t.GetCustomAttribute<SerializableAttribute>() == null || t.Namespace?.StartsWith("System") == true) return;
            foreach (var f in SerializedFields(t))
            {
                var cur = f.GetValue(v);
                if (cur == null) { if (f.FieldType != t) f.SetValue(v, DefaultValue(f.FieldType, f.Name)); }
                else Defaults(cur, depth + 1);
            }
        }

        /// <summary>Sets the fields that the JSON object names. "@path" names an object of the view by its path; other strings in an object field are Resources paths.</summary>
        public static void Fill(object target, JsonObject node, List<(object, FieldInfo, string)> refs)
        {
            var fields = AllFields(target.GetType()).ToList();
            foreach (var kv in node)
            {
                if ((kv.Key == "type" && !node.ContainsKey("$type")) || kv.Key == "$type" || kv.Key == "enabled") continue;
                var f = fields.FirstOrDefault(x => x.Name == kv.Key);
                if (f == null)
                {
                    var p = target.GetType().GetProperty(kv.Key);
                    if (p != null && p.CanWrite) p.SetValue(target, Convert(kv.Value, p.PropertyType, null));
                    continue;
                }
                if (kv.Value is JsonValue jv && jv.TryGetValue<string>(out var s) && s.StartsWith("@") && refs != null && (typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject)))
                {
                    refs.Add((target, f, s.Substring(1)));
                    continue;
                }
                if (kv.Value is JsonArray ja && refs != null && ja.Count > 0 && ja.All(e => e is JsonValue ev && ev.TryGetValue<string>(out var es) && es.StartsWith("@")))
                {
                    // A list of objects of the view: filled once the view is built.
                    for (int i = 0; i < ja.Count; i++) refs.Add((target, f, i + ":" + ((string)ja[i]).Substring(1)));
                    continue;
                }
                f.SetValue(target, Convert(kv.Value, f.FieldType, refs));
                if (kv.Value == null) Views.KeptNull.Add((target, f));
            }
            Defaults(target is Object ? null : target, 0);
            if (target is ScriptableObject)
                foreach (var f in SerializedFields(target.GetType()))
                {
                    var cur = f.GetValue(target);
                    if (cur == null) f.SetValue(target, DefaultValue(f.FieldType, f.Name));
                    else Defaults(cur, 1);
                }
        }

        public static object Convert(JsonNode n, Type t, List<(object, FieldInfo, string)> refs)
        {
            if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return n is JsonValue sv && sv.TryGetValue<string>(out var s) ? s : n.ToJsonString();
            if (t.IsEnum)
            {
                if (n is JsonValue ev && ev.TryGetValue<string>(out var es)) return Enum.Parse(t, es);
                return Enum.ToObject(t, (int)n.GetValue<double>());
            }
            if (t == typeof(bool)) return n.GetValueKind() == JsonValueKind.True || (n.GetValueKind() == JsonValueKind.Number && n.GetValue<double>() != 0);
            if (t == typeof(long) || t == typeof(ulong) || t == typeof(int) || t == typeof(uint) || t == typeof(short) || t == typeof(byte))
                return System.Convert.ChangeType(decimal.Parse(n.ToJsonString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture), t);
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(n.GetValue<double>(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(Quaternion) || t == typeof(Vector4))
            {
                float[] v = n is JsonArray a ? a.Select(x => (float)x.GetValue<double>()).ToArray()
                    : new[] { "x", "y", "z", "w", "r", "g", "b", "a" }.Where(k => n[k] != null).Select(k => (float)n[k].GetValue<double>()).ToArray();
                float G(int i, float d) => i < v.Length ? v[i] : d;
                if (t == typeof(Vector2)) return new Vector2(G(0, 0), G(1, 0));
                if (t == typeof(Vector3)) return new Vector3(G(0, 0), G(1, 0), G(2, 0));
                if (t == typeof(Vector4)) return new Vector4(G(0, 0), G(1, 0), G(2, 0), G(3, 0));
                // A quaternion is read as Euler angles in degrees, not as the x, y, z, w values
                // that Unity's JsonUtility writes for it.
                if (t == typeof(Quaternion)) return Quaternion.Euler(G(0, 0), G(1, 0), G(2, 0));
                return new Color(G(0, 0), G(1, 0), G(2, 0), G(3, 1));
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                var path = n.GetValue<string>();
                if (IsArt(t)) return Resources.Load(path, t) ?? Blank(t, path);
                var o = Resources.Load(path, t);
                if (o is GameObject g && typeof(Component).IsAssignableFrom(t)) return g.GetComponent(t);
                return o;
            }
            if (t.IsArray)
            {
                var et = t.GetElementType();
                var a = (JsonArray)n;
                var arr = Array.CreateInstance(et, a.Count);
                for (int i = 0; i < a.Count; i++) arr.SetValue(Convert(a[i], et, refs), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (JsonArray)n) list.Add(Convert(e, et, refs));
                return list;
            }
            if (n is JsonObject obj)
            {
                var inst = Activator.CreateInstance(t, true);
                Fill(inst, obj, refs);
                return inst;
            }
            return n.Deserialize(t);
        }

        public static JsonNode ToNode(object v, Type t)
        {
            if (v == null) return null;
            if (v is string s) return JsonValue.Create(s);
            if (t.IsEnum) return JsonValue.Create(System.Convert.ToInt32(v));
            if (v is bool b) return JsonValue.Create(b);
            if (v is long l) return JsonValue.Create(l);
            if (v is ulong ul) return JsonValue.Create(ul);
            if (t.IsPrimitive) return JsonValue.Create(System.Convert.ToDouble(v));
            if (v is Vector3 v3) return new JsonObject { ["x"] = v3.x, ["y"] = v3.y, ["z"] = v3.z };
            if (v is Vector2 v2) return new JsonObject { ["x"] = v2.x, ["y"] = v2.y };
            if (v is Color c) return new JsonObject { ["r"] = c.r, ["g"] = c.g, ["b"] = c.b, ["a"] = c.a };
            // An object reference is written as its Resources path or name, whereas Unity's
            // JsonUtility writes an instanceID.
            if (v is Object o) return JsonValue.Create(o.resourcePath ?? o.name);
            if (v is IList list)
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments().FirstOrDefault() ?? typeof(object);
                var a = new JsonArray();
                foreach (var e in list) a.Add(ToNode(e, et));
                return a;
            }
            var node = new JsonObject();
            foreach (var f in SerializedFields(t)) node[f.Name] = ToNode(f.GetValue(v), f.FieldType);
            return node;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => Serializer.ToNode(obj, obj.GetType()).ToJsonString();
        /// <summary>
        /// pretty is ignored and the JSON is always compact, unlike Unity, which indents it when
        /// pretty is true.
        /// </summary>
        public static string ToJson(object obj, bool pretty) => ToJson(obj);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type t) => Serializer.Convert(JsonNode.Parse(json), t, null);
        public static void FromJsonOverwrite(string json, object target) => Serializer.Fill(target, JsonNode.Parse(json).AsObject(), null);
    }

    /// <summary>Copies objects as Instantiate does: a game object with its whole tree, references inside the tree pointing at the copies.</summary>
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos = null, Quaternion? rot = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                copy.name = so.name + "(Clone)";
                var m = new Dictionary<Object, Object>();
                // Every instance field is copied here, serialized or not, whereas Unity's
                // Instantiate copies only the serialized data of a ScriptableObject.
                foreach (var f in Serializer.AllFields(so.GetType())) f.SetValue(copy, Copy(f.GetValue(so), m));
                return copy;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc && !(sc is Transform))
                    foreach (var f in Serializer.AllFields(sc.GetType()))
                        if (Serializer.IsSerialized(f) || f.DeclaringType.Assembly == typeof(Object).Assembly)
                            f.SetValue(pair.Value, Copy(f.GetValue(sc), map));
            var nodes = root.transform.Walk(true).ToList();
            foreach (var g in nodes) { g.isAsset = false; GameObject.all.Add(g); }
            if (parent != null) root.transform.SetParent(parent, worldStays);
            if (pos.HasValue) root.transform.position = pos.Value;
            if (rot.HasValue) root.transform.rotation = rot.Value;
            foreach (var g in nodes)
                if (g.activeInHierarchy)
                    foreach (var c in g.components.ToList()) Lifecycle.Wake(c);
            return map[original];
        }

        /// <summary>A copy of a view that stays a view (not in the scene), for building other views.</summary>
        public static GameObject CloneAsset(GameObject src)
        {
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(src, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc && !(sc is Transform))
                    foreach (var f in Serializer.AllFields(sc.GetType()))
                        if (Serializer.IsSerialized(f) || f.DeclaringType.Assembly == typeof(Object).Assembly)
                            f.SetValue(pair.Value, Copy(f.GetValue(sc), map));
            return root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true) { activeSelfValue = src.activeSelfValue, tag = src.tag, layer = src.layer };
            map[src] = go;
            map[src.transform] = go.transform;
            var st = (RectTransform)src.transform; var dt = (RectTransform)go.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            dt.sizeDelta = st.sizeDelta; dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax; dt.pivot = st.pivot;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                if (n is Behaviour nb) nb.enabledValue = ((Behaviour)c).enabledValue;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(Copy(e, map));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsClass && t.GetCustomAttribute<SerializableAttribute>() != null && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true)
            {
                var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                foreach (var f in Serializer.AllFields(t)) f.SetValue(n, Copy(f.GetValue(v), map));
                return n;
            }
            return v;
        }
    }
}
