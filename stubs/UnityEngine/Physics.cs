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
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
    }
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }
    public class CharacterController : Collider
    {
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.one);
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.Scale(size, transform.lossyScale));
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.one * radius * 2 * transform.lossyScale.x);
    }
    public class PolygonCollider2D : Collider2D
    {
        readonly List<Vector2[]> paths = new List<Vector2[]> { new Vector2[0] };
        public Vector2[] points { get => paths[0]; set => paths[0] = value; }
    }
    public class CompositeCollider2D : Collider2D
    {
        public int GetPath(int index, List<Vector2> points) { points.Clear(); return 0; }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public void AddForce(Vector2 force) { }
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
        public float distance { get; set; }
        public Collider2D collider { get; set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) => new Collider2D[0];
    }

    /// <summary>Particle systems hold their module settings and emit nothing.</summary>
    public class ParticleSystem : Component
    {
        public MainModule main { get; } = new MainModule();
        public EmissionModule emission { get; } = new EmissionModule();
        public ShapeModule shape { get; } = new ShapeModule();
        public TextureSheetAnimationModule textureSheetAnimation { get; } = new TextureSheetAnimationModule();
        public void Simulate(float t, bool withChildren, bool restart) { }

        public class MainModule
        {
            public MinMaxCurve startLifetime { get; set; } = 1;
        }
        public class EmissionModule
        {
            public bool enabled { get; set; } = true;
        }
        public class ShapeModule
        {
            public Vector3 scale { get; set; } = Vector3.one;
            public Vector3 position { get; set; }
        }
        public class TextureSheetAnimationModule
        {
            public float startFrameMultiplier { get; set; }
        }
        [Serializable]
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) { this.constant = constantMin = constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        [Serializable]
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; }
        }
    }
    public class ParticleSystemRenderer : Renderer { }
}
