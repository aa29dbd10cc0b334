/*
 * Rooms of the map. A room covers mapSize cells from its origin and keeps a ground tile type per
 * cell. A RoomChangeDetector knows the room its object stands in and reports a change of room.
 * ChangeTileTypeBehavior lays and takes back tiles in that room. A CameraFrame is the area the
 * camera is held to while it is enabled.
 */
using System;
using System.Collections.Generic;
using Magic.Worldmap;
using UnityEngine;

namespace Magic.RoomEditor
{
    public enum TileType
    {
        NONE,
        GROUND,
        SPECIAL_GROUND
    }

    public class GroundTile
    {
        public TileType type;
    }

    public class RoomData
    {
        public string name;
        public Vector2Int origin;
        public Vector2Int mapSize;
        readonly Dictionary<(int, int), GroundTile> ground = new Dictionary<(int, int), GroundTile>();

        public Vector2Int WorldToCell(Vector3 pos)
        {
            return new Vector2Int(Mathf.FloorToInt(pos.x) - origin.x, Mathf.FloorToInt(pos.y) - origin.y);
        }

        public bool Contains(Vector3 pos)
        {
            Vector2Int cell = WorldToCell(pos);
            return cell.x >= 0 && cell.y >= 0 && cell.x < mapSize.x && cell.y < mapSize.y;
        }

        public GroundTile GetGroundTileAtCoords(Vector2Int cell)
        {
            if (!ground.TryGetValue((cell.x, cell.y), out GroundTile tile))
            {
                tile = new GroundTile();
                ground[(cell.x, cell.y)] = tile;
            }
            return tile;
        }
    }

    public class RoomChangeDetector : MonoBehaviour
    {
        public RoomData myRoom;
        public event Action<RoomData> OnRoomChanged;

        public void DoCheck(Vector3 position)
        {
            RoomData room = WorldMap.GetRoomAt(position);
            if (room != myRoom)
            {
                myRoom = room;
                OnRoomChanged?.Invoke(room);
            }
        }

        void Update()
        {
            DoCheck(transform.position);
        }
    }

    public class ChangeTileTypeBehavior : MagicBehavior
    {
        public RoomChangeDetector roomDetect;
        readonly Dictionary<(int, int), TileType> savedTiles = new Dictionary<(int, int), TileType>();

        protected override void LinkAllDependencies()
        {
            if (roomDetect == null)
            {
                roomDetect = controller.GetComponentInChildren<RoomChangeDetector>(true);
            }
        }

        /// <summary>
        /// Lays the type on the cell; with save, the type it covers comes back when it is removed.
        /// </summary>
        public void AddTileAtPos(TileType type, Vector3 pos, bool save = true)
        {
            Vector2Int cell = roomDetect.myRoom.WorldToCell(pos);
            GroundTile tile = roomDetect.myRoom.GetGroundTileAtCoords(cell);
            if (save && !savedTiles.ContainsKey((cell.x, cell.y)))
            {
                savedTiles[(cell.x, cell.y)] = tile.type;
            }
            tile.type = type;
        }

        public void AddTileAtPos(TileType type, List<Vector3> positions)
        {
            foreach (Vector3 pos in positions)
            {
                AddTileAtPos(type, pos);
            }
        }

        /// <summary>
        /// Takes the type off the cell if it lies there, giving back the saved type or none.
        /// </summary>
        public void RemoveTileAtPos(Vector3 pos, TileType type)
        {
            Vector2Int cell = roomDetect.myRoom.WorldToCell(pos);
            GroundTile tile = roomDetect.myRoom.GetGroundTileAtCoords(cell);
            if (tile.type == type)
            {
                tile.type = savedTiles.TryGetValue((cell.x, cell.y), out TileType saved) ? saved : TileType.NONE;
                savedTiles.Remove((cell.x, cell.y));
            }
        }
    }

    public class CameraFrame : Behaviour
    {
        public float width;
        public float height;
    }
}

namespace Magic.Worldmap
{
    /// <summary>
    /// The rooms of the loaded map. MakeMap adds a room and hands it to every IOnMakeMap under the
    /// room's root object.
    /// </summary>
    public static class WorldMap
    {
        public static readonly List<Magic.RoomEditor.RoomData> Rooms = new List<Magic.RoomEditor.RoomData>();

        public static Magic.RoomEditor.RoomData GetRoomAt(Vector3 position)
        {
            return Rooms.Find(r => r.Contains(position));
        }

        public static void MakeMap(Magic.RoomEditor.RoomData room, GameObject roomRoot)
        {
            if (!Rooms.Contains(room))
                Rooms.Add(room);
            foreach (IOnMakeMap maker in roomRoot.GetComponentsInChildren<IOnMakeMap>(true))
            {
                maker.OnMakeMap(room);
            }
        }
    }
}
