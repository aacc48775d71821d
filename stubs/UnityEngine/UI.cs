// Stand-in for Unity's UI and tilemap types: they keep what is set on them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object
    {
    }

    // cells of size 1 to tiles; nothing drawn
    public class Tilemap : Component
    {
        internal readonly Dictionary<Vector3Int, TileBase> cells = new Dictionary<Vector3Int, TileBase>();

        public BoundsInt cellBounds
        {
            get
            {
                if (cells.Count == 0)
                {
                    return new BoundsInt();
                }
                return new BoundsInt
                {
                    min = new Vector3Int(cells.Keys.Min(c => c.x), cells.Keys.Min(c => c.y), cells.Keys.Min(c => c.z)),
                    max = new Vector3Int(cells.Keys.Max(c => c.x) + 1, cells.Keys.Max(c => c.y) + 1, cells.Keys.Max(c => c.z) + 1)
                };
            }
        }

        /// <summary>
        /// In this stub the cell is the floor of x and y with z always 0, so the tilemap's
        /// transform and any cell size other than 1 are ignored; Unity converts through the grid's
        /// layout and transform.
        /// </summary>
        public Vector3Int WorldToCell(Vector3 position)
        {
            return new Vector3Int((int)System.Math.Floor(position.x), (int)System.Math.Floor(position.y), 0);
        }

        public TileBase GetTile(Vector3Int position)
        {
            return cells.TryGetValue(position, out TileBase tile) ? tile : null;
        }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                cells.Remove(position);
            }
            else
            {
                cells[position] = tile;
            }
        }

        public void ClearAllTiles()
        {
            cells.Clear();
        }
    }

    // each cell of the tilemap beside it is a 1x1 box for the physics queries
    public class TilemapCollider2D : Collider2D
    {
        internal override IEnumerable<Bounds> Boxes()
        {
            Vector3 p = transform.position;
            return GetComponent<Tilemap>().cells.Keys.Select(c => new Bounds(p + new Vector3(c.x + 0.5f, c.y + 0.5f, 0), new Vector3(1, 1, 0)));
        }
    }
}
