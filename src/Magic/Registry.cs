/*
 * Lists the enabled controllers by type, tags and room. A list asked for one type in one room is
 * kept up to date, so a caller sees it empty once every such controller is gone.
 */
using System;
using System.Collections.Generic;
using Magic.RoomEditor;
using UnityEngine;

public class CheapList<T> : List<T> { }

public interface INeedLinkFromSpawner
{
    void Link(GameObject target);
}

public class RegisterControllerCategoryAttribute : Attribute { }
public class ControllerTagsListAttribute : Attribute { }

public class RegisterControllerHandler : SingletonMagic<RegisterControllerHandler>
{
    readonly List<MagicCustomController> controllers = new List<MagicCustomController>();
    readonly Dictionary<(string, RoomData), CheapList<MagicCustomController>> byRoom = new Dictionary<(string, RoomData), CheapList<MagicCustomController>>();

    public void Register(MagicCustomController controller)
    {
        if (controllers.Contains(controller))
            return;

        controllers.Add(controller);
        RoomData room = RoomOf(controller);
        if (room != null && byRoom.TryGetValue((controller.controllerType, room), out CheapList<MagicCustomController> list))
            list.Add(controller);
    }

    public void Unregister(MagicCustomController controller)
    {
        controllers.Remove(controller);
        foreach (CheapList<MagicCustomController> list in byRoom.Values)
            list.Remove(controller);
    }

    static RoomData RoomOf(MagicCustomController controller)
    {
        RoomChangeDetector detector = controller.GetComponentInChildren<RoomChangeDetector>(true);
        if (detector == null)
            return Magic.Worldmap.WorldMap.GetRoomAt(controller.transform.position);
        detector.DoCheck(controller.transform.position);
        return detector.myRoom;
    }

    public CheapList<MagicCustomController> GetAllControllerByTypeInRoom(string type, RoomData room)
    {
        if (room == null)
            return null;

        if (!byRoom.TryGetValue((type, room), out CheapList<MagicCustomController> list))
        {
            list = new CheapList<MagicCustomController>();
            byRoom[(type, room)] = list;
        }
        list.Clear();
        list.AddRange(controllers.FindAll(c => c && c.controllerType == type && RoomOf(c) == room));
        return list;
    }

    /// <summary>
    /// Fills buffer with the controllers of that type that carry every tag and none of the
    /// excluded ones, and returns how many there are.
    /// </summary>
    public int GetAllControllerByTypeWithTag(string type, List<string> tags, List<string> excludeTags, List<MagicCustomController> buffer)
    {
        buffer.Clear();
        buffer.AddRange(controllers.FindAll(c => c && c.controllerType == type && tags.TrueForAll(c.tags.Contains) && !excludeTags.Exists(c.tags.Contains)));
        return buffer.Count;
    }
}
