// Stand-in for UnityEngine.Tilemaps: a Tilemap is a dictionary of cells with bounds; tiles are
// assets with no art. Rendering and the tilemap collider's geometry are not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GridLayout : Behaviour { }
    public class Grid : GridLayout { }
}

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
    }

    public class Tilemap : GridLayout
    {
        readonly Dictionary<Vector3Int, TileBase> cells = new Dictionary<Vector3Int, TileBase>();
        public Vector3Int origin { get; set; }
        public Vector3Int size { get; set; }
        public BoundsInt cellBounds => new BoundsInt(origin, size);

        public TileBase GetTile(Vector3Int position) => cells.TryGetValue(position, out var t) ? t : null;
        public bool HasTile(Vector3Int position) => cells.ContainsKey(position);

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) { cells.Remove(position); return; }
            cells[position] = tile;
            Include(position);
        }

        public void SetTiles(Vector3Int[] positions, TileBase[] tiles)
        {
            for (int i = 0; i < positions.Length; i++) SetTile(positions[i], tiles[i]);
        }

        public void SwapTile(TileBase changeTile, TileBase newTile)
        {
            foreach (var p in cells.Where(c => c.Value == changeTile).Select(c => c.Key).ToList()) SetTile(p, newTile);
        }

        public void ClearAllTiles()
        {
            cells.Clear();
            origin = Vector3Int.zero;
            size = Vector3Int.zero;
        }

        public void RefreshAllTiles() { }
        /// <summary>
        /// ResizeBounds and RefreshAllTiles do nothing in this stub. In Unity, ResizeBounds resizes
        /// the tile storage to origin and size, so cells outside those bounds would be dropped.
        /// Here every cell stays.
        /// </summary>
        public void ResizeBounds() { }

        void Include(Vector3Int p)
        {
            if (size.x <= 0 || size.y <= 0 || size.z <= 0) { origin = p; size = Vector3Int.one; return; }
            var min = new Vector3Int(Math.Min(origin.x, p.x), Math.Min(origin.y, p.y), Math.Min(origin.z, p.z));
            var end = origin + size;
            var max = new Vector3Int(Math.Max(end.x, p.x + 1), Math.Max(end.y, p.y + 1), Math.Max(end.z, p.z + 1));
            origin = min;
            size = max - min;
        }
    }

    public class TilemapCollider2D : Collider2D
    {
        public CompositeCollider2D composite => GetComponent<CompositeCollider2D>();
    }
}
