/*
 * Turns presses on any of several InputListeners into an activate event for linked objects. A
 * press sets a flag, SendEvent returns the event while the flag is up, and UseEvent lowers it.
 */
using Magic;
using RenraNix.Link;
using UnityEngine;

public class SendLinkEventOnInputListeners : MagicBehavior, ILinkedObject, IOnEnable, IOnDisable
{
    public InputListener[] listeners;
    MagicEvent evt = new MagicEvent();

    private bool shouldSend;
    public void Connect(ILinkedObject receiverLinkedObject)
    {

    }


    protected override void LinkAllDependencies()
    {

    }

    public void ReceiveEvent(MagicEvent magicEvent)
    {

    }

    public MagicEvent SendEvent()
    {

        // Reading the event does not clear the flag, so the same event object comes back on every
        // call until UseEvent runs.
        if (shouldSend)
        {
            evt.eventName = MagicEventName.activableEvent;
            evt.canSendEvent = shouldSend;
            return evt;
        }
        return null;
    }

    public void UseEvent()
    {
        shouldSend = false;
        evt.canSendEvent = shouldSend;
    }

    void OnPress(UserControllableSimple user)
    {
        shouldSend = true;
    }

    public void OnEnableBehavior()
    {
        for (int i = 0; i < listeners.Length; i++)
        {
            listeners[i].toRunOnPress += OnPress;
        }
        // Drops a press that was not used before the last disable.
        shouldSend = false;

    }

    public void OnDisableBehavior()
    {
        for (int i = 0; i < listeners.Length; i++)
        {
            listeners[i].toRunOnPress -= OnPress;
        }
    }
}
