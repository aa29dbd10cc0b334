/*
 * Links teleporters through TeleporterManager, and each registers while enabled. A press looks up
 * a destination and blocks player input. The use actions here and the arrival actions at the
 * destination run at once, and the player is moved after delay seconds. SendEvent reports one
 * activation per press, and ReceiveEvent moves every spawned player here.
 */
using Magic;
using RenraNix;
using RenraNix.Link;
using Magic.Helpers;
using UnityEngine;


public static class MagicEventName
{
    public static string activableEvent = "Activate";
    public static string disableEvent = "Disable";
    public static string destroyEvent = "Destroy";
}
public class GpeTeleporter : GPETrigger, ILinkedObject
{
    public InputListener inputNeed;
    public GameAction[] toDoOnUse;
    public float delay = 1;
    public GameAction[] toDoOnTeleportedOn;
    public string idReference;

    protected MagicEvent eventToSend;

    protected bool inputDone;

    public void Start()
    {
        eventToSend = new MagicEvent();
    }

    public virtual void OnEnable()
    {
        SingletonMagic<TeleporterManager>.singleton.AddTeleporter(this);
        if (inputNeed != null)
        {
            inputNeed.toRunOnPress += OnInputDone;
        }
    }

    public virtual void OnDisable()
    {

        // The manager may already be destroyed when this object is disabled, so it is checked
        // before the removal.
        if (SingletonMagic<TeleporterManager>.singleton)
        {
            SingletonMagic<TeleporterManager>.singleton.RemoveTeleporter(this);
        }

        if (inputNeed != null)
        {
            inputNeed.toRunOnPress -= OnInputDone;
        }
    }

    public virtual void OnInputDone(UserControllableSimple controller)
    {
        DoTeleport();

    }

    protected void DoTeleport()
    {
        inputDone = true;

        // Without an idReference a press only sets inputDone: no destination is looked up and
        // nothing moves.
        if (!string.IsNullOrEmpty(idReference))
        {
            GpeTeleporter destinationTp = SingletonMagic<TeleporterManager>.singleton.GetTeleportDestination(this);
            if (destinationTp)
            {
                // Input is turned off before the delayed move, and the two action lists below run
                // right away, before the player moves.
                InputHandlerHelper.NoInput = true;
                MagicUtility.RunAfter(
                    () => { DoTeleportAndUnblockPlayer(destinationTp); }, delay);

                ToDoOnUseTeleporter();
                destinationTp.ToDoOnTeleportOn();
            }
        }
    }

    protected void ToDoOnUseTeleporter()
    {
        for (int i = 0; i < toDoOnUse.Length; i++)
        {
            toDoOnUse[i].Action(this);
        }
    }

    protected void ToDoOnTeleportOn()
    {
        for (int i = 0; i < toDoOnTeleportedOn.Length; i++)
        {
            toDoOnTeleportedOn[i].Action(this);
        }
    }

    protected virtual void DoTeleportAndUnblockPlayer(GpeTeleporter tp)
    {
        SingletonMagic<TeleporterManager>.singleton.TeleportTo(tp.gameObject.transform.position);
    }

    public MagicEvent SendEvent()
    {
        if (inputDone)
        {
            if (eventToSend == null)
                eventToSend = new MagicEvent();

            eventToSend.eventName = MagicEventName.activableEvent;
            eventToSend.canSendEvent = inputDone;
            eventToSend.needDesactivated = false;
            // Clearing the flag makes each press produce a single event; later calls return null
            // until the next press.
            inputDone = false;
            return eventToSend;
        }
        return null;

    }
    public void ReceiveEvent(MagicEvent magicEvent)
    {
        for (int i = 0; i < toDoOnTeleportedOn.Length; i++)
        {
            toDoOnTeleportedOn[i].Action(this);
        }

        // Moves each spawned player's controller straight to this teleporter, without the input
        // block or the delay that DoTeleport uses.
        foreach (UserControllableSimple u in PlayerSpawner.SpawnedPlayers)
        {
            u.controller.transform.position = this.gameObject.transform.position;
        }
    }

    public void Connect(ILinkedObject receiverLinkedObject)
    {

    }

    public void UseEvent()
    {

    }
}
