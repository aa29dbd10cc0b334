/*
 * Base of the game's behaviours. It finds the MagicCustomController above it, links its
 * dependencies once (the controller links every behaviour under it when it awakes, so behaviours
 * that hide Awake are linked too), and turns the engine messages into the IOn* hooks that a
 * subclass declares.
 */
global using InputNeeded = InputListener;
global using ControllerMovement = GenericMovement;
using System.Collections.Generic;
using UnityEngine;

public interface IOnAwake { void OnAwake(); }
public interface IOnStart { void OnStart(); }
public interface IOnEnable { void OnEnableBehavior(); }
public interface IOnDisable { void OnDisableBehavior(); }
public interface IOnUpdate { void OnUpdate(); }
public interface IOnFixedUpdate { void OnFixedUpdate(); }

public abstract class MagicBehavior : MonoBehaviour
{
    MagicCustomController controllerRef;
    bool linked;

    public MagicCustomController controller
    {
        get
        {
            if (controllerRef == null)
            {
                controllerRef = GetComponentInParent<MagicCustomController>();
            }
            return controllerRef;
        }
    }

    protected abstract void LinkAllDependencies();

    public void LinkDependencies()
    {
        if (linked)
            return;

        linked = true;
        LinkAllDependencies();
    }

    void Awake()
    {
        LinkDependencies();
        (this as IOnAwake)?.OnAwake();
    }

    void OnEnable() { (this as IOnEnable)?.OnEnableBehavior(); }

    void Start() { (this as IOnStart)?.OnStart(); }

    void Update() { (this as IOnUpdate)?.OnUpdate(); }

    void FixedUpdate() { (this as IOnFixedUpdate)?.OnFixedUpdate(); }

    void OnDisable() { (this as IOnDisable)?.OnDisableBehavior(); }
}

/// <summary>
/// Root of a character or level piece. It links the behaviours under it, and while enabled it is
/// listed by RegisterControllerHandler under its type and tags, in the room it stands in.
/// </summary>
public class MagicCustomController : MonoBehaviour
{
    public string controllerType = "None";
    public List<string> tags = new List<string>();

    public Transform Transform => transform;

    public bool TryGetSpecificBehavior<T>(out T behavior)
    {
        behavior = GetComponentInChildren<T>(true);
        return behavior != null;
    }

    protected virtual void Awake()
    {
        foreach (MagicBehavior behavior in GetComponentsInChildren<MagicBehavior>(true))
        {
            behavior.LinkDependencies();
        }
    }

    protected virtual void OnEnable()
    {
        SingletonMagic<RegisterControllerHandler>.singleton.Register(this);
    }

    protected virtual void OnDisable()
    {
        if (SingletonMagic<RegisterControllerHandler>.singleton)
            SingletonMagic<RegisterControllerHandler>.singleton.Unregister(this);
    }
}

public static class MagicCustomControllerExtensions
{
    /// <summary>
    /// Fills behavior only when it is still empty.
    /// </summary>
    public static void TryGetSpecificBehavior<T>(this MagicCustomController controller, ref T behavior) where T : Object
    {
        if (behavior == null)
        {
            controller.TryGetSpecificBehavior(out behavior);
        }
    }
}
