// Stand-in for the A* Pathfinding Project plug-in (AstarPath, namespace Pathfinding): graphs keep
// their settings; Scan computes nothing (there is no physics to scan); AIPath and
// AIDestinationSetter hold the values the game sets and move nothing.
using System;
using UnityEngine;
using Pathfinding;

/// <summary>The scene's pathfinding object; the last one awake is <see cref="active"/>.</summary>
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;
    public AstarData data = new AstarData();

    void Awake() => active = this;
    void OnDestroy() { if (active == this) active = null; }

    /// <summary>Scans every graph; the stand-in's graphs keep their settings and compute nothing.</summary>
    public void Scan() => data.gridGraph?.Scan();
}

namespace Pathfinding
{
    [Serializable]
    public class AstarData
    {
        public GridGraph gridGraph = new GridGraph();
    }

    [Serializable]
    public class GridGraph
    {
        public Vector3 center;
        public int width = 10;
        public int depth = 10;
        public float nodeSize = 1;

        public void SetDimensions(int width, int depth, float nodeSize)
        {
            this.width = width;
            this.depth = depth;
            this.nodeSize = nodeSize;
        }

        /// <summary>Builds no nodes: nothing here has colliders to scan.</summary>
        public void Scan() { }
    }

    /// <summary>Path-following movement; the stand-in holds its settings and moves nothing.</summary>
    public class AIPath : MonoBehaviour
    {
        public float maxSpeed = 1;
    }

    /// <summary>Names the transform an AIPath heads for.</summary>
    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;
    }
}
