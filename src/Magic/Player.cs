/*
 * Players and what they use. A UserControllableSimple is listed by PlayerSpawner while enabled.
 * An InputListener sits on a trigger collider: a player entering is near, leaving is gone, and
 * the use input of a near player runs toRunOnPress, unless input is blocked or the listener is
 * disabled. A disabled listener still keeps who is near, but calls nobody. An
 * InputListenerTrigger turns a listener's calls into Near, Leave and Activate.
 */
using System;
using System.Collections.Generic;
using Magic.RoomEditor;
using UnityEngine;

public class UserControllableSimple : MagicBehavior, IOnEnable, IOnDisable
{
    public RoomChangeDetector roomChange;

    protected override void LinkAllDependencies()
    {
        if (roomChange == null)
        {
            roomChange = controller.GetComponentInChildren<RoomChangeDetector>(true);
        }
    }

    public void OnEnableBehavior()
    {
        if (!PlayerSpawner.SpawnedPlayers.Contains(this))
            PlayerSpawner.SpawnedPlayers.Add(this);
    }

    public void OnDisableBehavior()
    {
        PlayerSpawner.SpawnedPlayers.Remove(this);
    }

    /// <summary>
    /// The use input: every enabled listener this player is near runs its press.
    /// </summary>
    public void PressUse()
    {
        if (InputHandlerHelper.NoInput)
            return;

        foreach (InputListener listener in InputListener.All.ToArray())
        {
            if (listener.isActiveAndEnabled && listener.IsNear(this))
                listener.Press(this);
        }
    }
}

public class UserControllable : UserControllableSimple
{
    public void TeleportTo(Vector2 pos)
    {
        controller.transform.position = pos;
        Rigidbody2D body = controller.GetComponentInChildren<Rigidbody2D>();
        if (body)
            body.velocity = Vector2.zero;
        if (roomChange)
            roomChange.DoCheck(pos);
    }
}

public static class PlayerSpawner
{
    public static readonly List<UserControllableSimple> SpawnedPlayers = new List<UserControllableSimple>();

    public static UserControllableSimple GetFirstPlayer()
    {
        return SpawnedPlayers.Count > 0 ? SpawnedPlayers[0] : null;
    }
}

public static class InputHandlerHelper
{
    /// <summary>
    /// Blocks every player input while true.
    /// </summary>
    public static bool NoInput;
}

public class InputListener : MonoBehaviour
{
    internal static readonly List<InputListener> All = new List<InputListener>();
    readonly List<UserControllableSimple> near = new List<UserControllableSimple>();

    public event Action<UserControllableSimple> toRunOnNear;
    public event Action<UserControllableSimple> toRunOnLeave;
    public event Action<UserControllableSimple> toRunOnPress;

    void OnEnable() { All.Add(this); }

    void OnDisable() { All.Remove(this); }

    public bool IsNear(UserControllableSimple user) => near.Contains(user);

    public void Press(UserControllableSimple user) { toRunOnPress?.Invoke(user); }

    void OnTriggerEnter2D(Collider2D other)
    {
        UserControllableSimple user = other.GetComponentInParent<MagicCustomController>()?.GetComponentInChildren<UserControllableSimple>();
        if (user != null && !near.Contains(user))
        {
            near.Add(user);
            if (enabled)
                toRunOnNear?.Invoke(user);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        UserControllableSimple user = other.GetComponentInParent<MagicCustomController>()?.GetComponentInChildren<UserControllableSimple>();
        if (user != null && near.Remove(user) && enabled)
        {
            toRunOnLeave?.Invoke(user);
        }
    }

    /// <summary>
    /// Forgets who is near and greets them again, as if they had just entered.
    /// </summary>
    public void ResetCol()
    {
        UserControllableSimple[] users = near.ToArray();
        near.Clear();
        foreach (UserControllableSimple user in users)
        {
            near.Add(user);
            toRunOnNear?.Invoke(user);
        }
    }
}

public abstract class InputListenerTrigger : MagicBehavior, IOnEnable, IOnDisable
{
    public InputListener inputListerner;

    protected override void LinkAllDependencies()
    {
        if (inputListerner == null)
        {
            inputListerner = GetComponentInChildren<InputListener>(true);
        }
    }

    public void OnEnableBehavior()
    {
        inputListerner.toRunOnNear += Near;
        inputListerner.toRunOnLeave += Leave;
        inputListerner.toRunOnPress += Activate;
    }

    public void OnDisableBehavior()
    {
        inputListerner.toRunOnNear -= Near;
        inputListerner.toRunOnLeave -= Leave;
        inputListerner.toRunOnPress -= Activate;
    }

    protected virtual void Near(UserControllableSimple obj) { }

    protected virtual void Leave(UserControllableSimple obj) { }

    protected virtual void Activate(UserControllableSimple obj) { }
}
