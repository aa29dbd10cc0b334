/*
 * Smaller parts of the framework: the inspector condition attribute, contact reporting, riders of
 * a platform, controller icons, cinematics, arena wave entries, the open door state, and the
 * ejection of spawned objects.
 */
using System;
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// Shows the field in the inspector only while the named field has the given value.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ShowOnConditionAttribute : Attribute
{
    public string fieldName;
    public bool value;

    public ShowOnConditionAttribute(string fieldName, bool value)
    {
        this.fieldName = fieldName;
        this.value = value;
    }
}

/// <summary>
/// Reports the trigger contacts, the solid contacts, or both, of the colliders on its object.
/// </summary>
public class CollidingEnumerator : MonoBehaviour
{
    public bool onCollision;
    public bool onTrigger = true;
    public event Action<GameObject, Collider2D> StartCollidingEvent;
    public event Action<GameObject> ExitCollidingEvent;

    void OnTriggerEnter2D(Collider2D other) { if (onTrigger) StartCollidingEvent?.Invoke(other.gameObject, other); }
    void OnTriggerExit2D(Collider2D other) { if (onTrigger) ExitCollidingEvent?.Invoke(other.gameObject); }
    void OnCollisionEnter2D(Collision2D other) { if (onCollision) StartCollidingEvent?.Invoke(other.gameObject, other.collider); }
    void OnCollisionExit2D(Collision2D other) { if (onCollision) ExitCollidingEvent?.Invoke(other.gameObject); }
}

public interface IRegisterControllers
{
    void AddForceToAll(Vector2 force);
}

/// <summary>
/// Lists the controllers touching this object and carries them along when it moves.
/// </summary>
public class RegisterControllers : MonoBehaviour, IRegisterControllers
{
    public readonly List<MagicCustomController> controllers = new List<MagicCustomController>();
    Vector3 lastPosition;

    void Start() { lastPosition = transform.position; }

    void OnCollisionEnter2D(Collision2D other)
    {
        MagicCustomController c = other.collider.GetComponentInParent<MagicCustomController>();
        if (c)
            MagicGameObject.AddUniqueList(controllers, c);
    }

    void OnCollisionExit2D(Collision2D other)
    {
        controllers.Remove(other.collider.GetComponentInParent<MagicCustomController>());
    }

    void FixedUpdate()
    {
        Vector3 move = transform.position - lastPosition;
        lastPosition = transform.position;
        foreach (MagicCustomController c in controllers)
            c.transform.position += move;
    }

    public void AddForceToAll(Vector2 force)
    {
        foreach (MagicCustomController c in controllers)
        {
            Rigidbody2D body = c.GetComponentInChildren<Rigidbody2D>();
            if (body)
                body.AddForce(force);
        }
    }
}

public interface IIconHandler
{
    string IconPath { get; }
    List<string> GetAllPossibleIcons();
    Sprite LoadIcon();
}

public static class IconHandler
{
    /// <summary>
    /// Paths of the icons a controller may choose from.
    /// </summary>
    public static readonly List<string> iconPaths = new List<string>();

    public static List<string> GetAllPossibleIcons()
    {
        return new List<string>(iconPaths);
    }
}

/// <summary>
/// A cinematic played on a camera for its duration, during which the players have no input.
/// </summary>
public class CustomTimelineCinematic : MonoBehaviour
{
    public float duration = 1;
    public bool IsPlaying { get; internal set; }
}

public class PlayerCamera : MonoBehaviour
{
    public Camera CameraComp => GetComponentInChildren<Camera>(true);
}

public class CinematicManager : SerializedSingletonMagic<CinematicManager>
{
    public PlayerCamera playerCamera;

    public override void Awake()
    {
        base.Awake();
        if (playerCamera == null)
            playerCamera = FindObjectOfType<PlayerCamera>();
    }

    public static void StartCinematic(CustomTimelineCinematic cinematic, Camera camera)
    {
        if (cinematic == null)
        {
            MagicDebug.DebugLogError("No cinematic to start");
            return;
        }
        cinematic.IsPlaying = true;
        InputHandlerHelper.NoInput = true;
        Debug.Log("[cinematic] " + cinematic.name + " starts on " + (camera ? camera.name : "no camera"));
        MagicUtility.RunAfter(() =>
        {
            cinematic.IsPlaying = false;
            InputHandlerHelper.NoInput = false;
        }, cinematic.duration);
    }
}

/// <summary>
/// One entry of an arena wave.
/// </summary>
public class ArenaActionData : GameData
{
}

/// <summary>
/// A door's doorState is -1 while closed, otherwise the direction it opened to.
/// </summary>
public static class DoorState
{
    public const int Opened = 0;
}

namespace RenraNix.Povs
{
}

namespace Magic.StateMachine
{
    /// <summary>
    /// Holds a controller's state, which starts at its initial state.
    /// </summary>
    public class StateMachine : MagicBehavior, IOnStart
    {
        public string initialState = "Idle";
        public string CurrentState { get; set; }

        protected override void LinkAllDependencies() { }

        public void OnStart()
        {
            CurrentState = initialState;
        }
    }
}

public class EjectionManager : MagicBehavior
{
    Rigidbody2D body;

    protected override void LinkAllDependencies()
    {
        body = controller.GetComponentInChildren<Rigidbody2D>(true);
    }

    public void Eject(Vector2 velocity)
    {
        if (body)
            body.velocity = velocity;
    }
}

/// <summary>
/// Throws the ejection manager's object away from the giver, or straight up without one.
/// </summary>
public class EjectOnApplyDamage : GameAction
{
    public float strength = 5;

    public override void Action(MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        if (!(actionCaller is EjectionManager ejection))
            return;
        Vector2 dir = giver ? ((Vector2)(actionCaller.transform.position - giver.transform.position)).normalized : Vector2.up;
        ejection.Eject((dir + Vector2.up).normalized * strength);
    }
}
