/*
 * Contract for objects that are called with a room's data when a map is made.
 */
using Magic.RoomEditor;

public interface IOnMakeMap
{
    void OnMakeMap(RoomData roomData);
}
