// Stand-ins for the parts of the engine that are not rebuilt: rendering, audio, animation,
// particles and device input hold their settings and draw, play or read nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public void SetFloat(string name, float value) => props[name] = value;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public class Font : Object { }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get => materials.Length > 0 ? materials[0] : null; set => materials = new[] { value }; }
        public Material[] materials { get; set; } = new Material[0];
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.CompareTag("MainCamera"));
        public float orthographicSize { get; set; } = 5;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; }
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public bool useOcclusionCulling { get; set; }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(p, Vector3.forward);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public class Light : Behaviour
    {
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public class RuntimeAnimatorController : Object { }

    /// <summary>Stores the parameters it is given; there are no clips to play.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool logWarnings { get; set; } = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetBool(int id, bool value) => parameters[id.ToString()] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? (float)v : 0f;
        public void SetTrigger(string name) => parameters[name] = true;
        public static int StringToHash(string name) => name.GetHashCode();
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
    }

    /// <summary>Evaluates its keys by linear interpolation.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public int length => keys.Length;
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    var a = keys[i - 1]; var b = keys[i];
                    return Mathf.Lerp(a.value, b.value, (t - a.time) / (b.time - a.time));
                }
            return keys[keys.Length - 1].value;
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>No input device: axes read 0 and every button is up.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetMouseButtonDown(int button) => false;
    }
    public struct Touch
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    /// <summary>Reads the host machine where .NET can tell; graphics figures are fixed.</summary>
    public static class SystemInfo
    {
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int processorCount => Environment.ProcessorCount;
        public static string deviceUniqueIdentifier => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "None";
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsShaderLevel => 50;
        public static int maxTextureSize => 8192;
        public static bool supportsShadows => false;
        public static NPOTSupport npotSupport => NPOTSupport.Full;
    }
    public enum NPOTSupport { None, Restricted, Full }

    /// <summary>Hands on to Newtonsoft.Json over public and [SerializeField] fields. As in Unity,
    /// a UnityEngine.Object field is written as {"instanceID": n} and read back as that object.</summary>
    public static class JsonUtility
    {
        static readonly Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new FieldsResolver(), Converters = { new ObjectReference() } };
        static readonly Dictionary<int, WeakReference<Object>> written = new Dictionary<int, WeakReference<Object>>();
        class ObjectReference : Newtonsoft.Json.JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
            {
                var o = (Object)value;
                lock (written) written[o.GetInstanceID()] = new WeakReference<Object>(o);
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(o.GetInstanceID());
                writer.WriteEndObject();
            }
            public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type t, object existing, Newtonsoft.Json.JsonSerializer serializer)
            {
                var token = Newtonsoft.Json.Linq.JToken.Load(reader);
                var id = (int?)token["instanceID"] ?? 0;
                lock (written) return written.TryGetValue(id, out var w) && w.TryGetTarget(out var o) ? o : null;
            }
        }
        class FieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType) =>
                new List<System.Reflection.MemberInfo>(Cloner.SerializedFields(objectType));
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, Newtonsoft.Json.MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        public static string ToJson(object obj) => Newtonsoft.Json.JsonConvert.SerializeObject(obj, settings);
        public static string ToJson(object obj, bool prettyPrint) => Newtonsoft.Json.JsonConvert.SerializeObject(obj, prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None, settings);
        public static T FromJson<T>(string json) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, settings);
        public static object FromJson(string json, Type type) => Newtonsoft.Json.JsonConvert.DeserializeObject(json, type, settings);
    }
}

namespace UnityEngine.Rendering
{
}

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
}
