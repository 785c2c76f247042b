// Stand-in for the physics engine, which is not rebuilt: bodies and colliders hold their fields,
// casts and overlaps report no hit, and no collision or trigger callback is raised.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };

        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        /// <summary>The project's layer table is not here: built-in layers keep their numbers and
        /// every other name takes the next free layer the first time it is asked for.</summary>
        public static int NameToLayer(string layerName)
        {
            lock (names)
            {
                int i = names.IndexOf(layerName);
                if (i >= 0 && layerName != "") return i;
                if (names.Count >= 32) return -1;
                names.Add(layerName);
                return names.Count - 1;
            }
        }
        public static string LayerToName(int layer) { lock (names) return layer >= 0 && layer < names.Count ? names[layer] : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
    }
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }
    public class SphereCollider : Collider { public float radius { get; set; } = 0.5f; }
    public class MeshCollider : Collider { }
    public class CharacterController : Collider
    {
        public float height { get; set; } = 2;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        public Vector3 velocity { get; private set; }
        public bool isGrounded => false;
        public CollisionFlags Move(Vector3 motion) { transform.position += motion; velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero; return CollisionFlags.None; }
    }
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1;
        public void AddForce(Vector3 force) { }
        public void MovePosition(Vector3 p) => transform.position = p;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.one);
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        public bool usedByComposite { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public bool OverlapPoint(Vector2 point) => bounds.Contains(point);
        public bool IsTouching(Collider2D other) => false;
        public bool IsTouchingLayers(int layerMask = -1) => false;
        public Vector2 ClosestPoint(Vector2 position) => bounds.ClosestPoint(position);
    }
    public class PhysicsMaterial2D : Object { public float friction { get; set; } public float bounciness { get; set; } }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.Scale(size, transform.lossyScale));
        public float edgeRadius { get; set; }
        public bool autoTiling { get; set; }
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.one * radius * 2 * transform.lossyScale.x);
    }
    public class CapsuleCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; }
    public class EdgeCollider2D : Collider2D { public Vector2[] points { get; set; } = new Vector2[0]; }
    public class PolygonCollider2D : Collider2D
    {
        readonly List<Vector2[]> paths = new List<Vector2[]> { new Vector2[0] };
        public int pathCount { get => paths.Count; set { while (paths.Count < value) paths.Add(new Vector2[0]); if (paths.Count > value) paths.RemoveRange(value, paths.Count - value); } }
        public Vector2[] points { get => paths[0]; set => paths[0] = value; }
        public Vector2[] GetPath(int index) => paths[index];
        public void SetPath(int index, Vector2[] points) { pathCount = Math.Max(pathCount, index + 1); paths[index] = points; }
    }
    public class CompositeCollider2D : Collider2D
    {
        public int pathCount => 0;
        public int GetPath(int index, Vector2[] points) => 0;
        public int GetPath(int index, List<Vector2> points) { points.Clear(); return 0; }
        public int GetPathPointCount(int index) => 0;
        public void GenerateGeometry() { }
        public GeometryType geometryType { get; set; }
        public enum GeometryType { Outlines, Polygons }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public float gravityScale { get; set; } = 1;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public bool useFullKinematicContacts { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public RigidbodyInterpolation2D interpolation { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public bool freezeRotation { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = value; }
        public float rotation { get; set; }
        public void MovePosition(Vector2 p) => transform.position = new Vector3(p.x, p.y, transform.position.z);
        public void MoveRotation(float angle) => rotation = angle;
        public void AddForce(Vector2 force) { }
        public void AddForce(Vector2 force, ForceMode2D mode) { }
        public void Sleep() { }
        public void WakeUp() { }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool Raycast(Vector3 origin, Vector3 direction) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = -1) => new RaycastHit[0];
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) => new Collider[0];
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1) { hitInfo = default; return false; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        public static bool queriesStartInColliders { get; set; } = true;
        public static bool queriesHitTriggers { get; set; } = true;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => default;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth) => default;
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1) => new RaycastHit2D[0];
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = -1) => 0;
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = -1) => default;
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1) => default;
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1) => default;
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1) => null;
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) => new Collider2D[0];
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = -1) => 0;
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1) => null;
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = -1) => null;
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = -1) => new Collider2D[0];
        public static Collider2D OverlapArea(Vector2 a, Vector2 b, int layerMask = -1) => null;
        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true) { }
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { }
        public static bool GetIgnoreLayerCollision(int a, int b) => false;
    }

    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
        public Vector2 relativeVelocity { get; set; }
    }
    public struct ContactPoint2D { public Vector2 point { get; set; } public Vector2 normal { get; set; } }
    public class Collision
    {
        public Collider collider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>Particle systems hold their module settings and emit nothing.</summary>
    public class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public bool isEmitting => playing;
        public bool isPaused => false;
        public int particleCount => 0;
        public float time { get; set; }
        public MainModule main { get; } = new MainModule();
        public EmissionModule emission { get; } = new EmissionModule();
        public ShapeModule shape { get; } = new ShapeModule();
        public TextureSheetAnimationModule textureSheetAnimation { get; } = new TextureSheetAnimationModule();
        public void Play() => Play(true);
        public void Play(bool withChildren) => playing = true;
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => playing = false;
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => playing = false;
        public void Pause() => playing = false;
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public bool IsAlive() => playing;
        public bool IsAlive(bool withChildren) => playing;

        public class MainModule
        {
            public MinMaxCurve startLifetime { get; set; } = 1;
            public MinMaxCurve startSpeed { get; set; } = 1;
            public MinMaxCurve startSize { get; set; } = 1;
            public MinMaxCurve startRotation { get; set; }
            public MinMaxGradient startColor { get; set; } = Color.white;
            public MinMaxCurve startDelay { get; set; }
            public MinMaxCurve gravityModifier { get; set; }
            public float duration { get; set; } = 1;
            public bool loop { get; set; }
            public float simulationSpeed { get; set; } = 1;
            public bool playOnAwake { get; set; }
            public int maxParticles { get; set; } = 1000;
            public ParticleSystemSimulationSpace simulationSpace { get; set; }
            public ParticleSystemStopAction stopAction { get; set; }
        }
        public class EmissionModule
        {
            public bool enabled { get; set; } = true;
            public MinMaxCurve rateOverTime { get; set; }
            public MinMaxCurve rateOverDistance { get; set; }
            public float rateOverTimeMultiplier { get; set; }
        }
        public class ShapeModule
        {
            public bool enabled { get; set; } = true;
            public float radius { get; set; } = 1;
            public float angle { get; set; }
            public float arc { get; set; } = 360;
            public Vector3 scale { get; set; } = Vector3.one;
            public Vector3 position { get; set; }
            public Vector3 rotation { get; set; }
        }
        public class TextureSheetAnimationModule
        {
            public bool enabled { get; set; }
            public float startFrameMultiplier { get; set; }
        }
        [Serializable]
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) { this.constant = constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        [Serializable]
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }
    public class ParticleSystemRenderer : Renderer { }
}
