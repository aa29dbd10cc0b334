/*
 * Per-flag door settings read by BaseDoor: actions run on opening and the tile type laid under a
 * closed door.
 */
using Magic.RoomEditor;
using System.Collections.Generic;
/// <summary>
/// Base Logic for a door
/// </summary>
public class BaseDoorData : GameData
{
    public List<GameAction> OpenDoorsAction;
    public TileType tileTypeToAdd = TileType.SPECIAL_GROUND;
    public bool canCloseDoor = true;
}
