// The example host does the engine's part: it builds small levels in code from the game's own
// classes and runs frames on the Unity stand-in. Level holds the few building helpers all jobs use.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Level
{
    static readonly List<GameObject> built = new List<GameObject>();

    /// <summary>
    /// An inactive object: set its fields, then call SetActive(true) to wake it as a loaded scene does.
    /// </summary>
    public static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent);
        go.transform.position = position;
        if (parent == null)
            built.Add(go);
        return go;
    }

    public static BoxCollider2D Box(GameObject go, float width, float height, bool trigger)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// A player character: controller, user input, body without gravity and a one-unit box.
    /// </summary>
    public static T Player<T>(string name, Vector3 position) where T : UserControllableSimple
    {
        GameObject go = Make(name, position);
        go.tag = "Player";
        go.AddComponent<MagicCustomController>().controllerType = "Player";
        go.AddComponent<Magic.RoomEditor.RoomChangeDetector>();
        T user = go.AddComponent<T>();
        go.AddComponent<Rigidbody2D>().gravityScale = 0;
        Box(go, 1, 1, false);
        go.SetActive(true);
        return user;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            SceneRunner.Frame();
    }

    /// <summary>
    /// Removes what the last job built.
    /// </summary>
    public static void Clear()
    {
        foreach (GameObject go in built)
            Object.Destroy(go);
        built.Clear();
        Magic.Worldmap.WorldMap.Rooms.Clear();
        Frames(1);
    }
}

/// <summary>
/// An action of the level that prints its text and its caller when run.
/// </summary>
public class LogAction : GameAction
{
    public string text;

    public static LogAction Make(string text)
    {
        LogAction action = ScriptableObject.CreateInstance<LogAction>();
        action.text = text;
        return action;
    }

    public override void Action(MonoBehaviour actionCaller)
    {
        Debug.Log("  [action] " + text + " (" + (actionCaller ? actionCaller.name : "no caller") + ")");
    }
}
