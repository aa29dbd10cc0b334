/*
 * Lets a timeline call drive linked triggers. SendEventToTrigger raises a flag, and SendEvent
 * reports one reused activation event whose canSendEvent mirrors that flag. Once the event has
 * been reported as sendable, OnUpdate clears the send flag, and UseEvent clears both flags at the
 * end of the frame.
 */
using UnityEngine;
using RenraNix.Link;
using Magic.Helpers;

public class Timeline_GPETriggerActivation : RenraNix.GPETrigger, RenraNix.Link.ILinkedObject, IOnUpdate
{
    MagicEvent eventToSend;
    bool needToSendEvent = false;
    bool needToStopEvent = false;

    public override void OnAwake()
    {
        base.OnAwake();
        // The event is created only here, so SendEvent returns null before OnAwake has run.
        eventToSend = new MagicEvent();
    }

    /// <summary>
    /// Set the event to send
    /// </summary>
    public void SendEventToTrigger()
    {
        needToSendEvent = true;
    }

    public void ReceiveEvent(MagicEvent magicEvent)
    { }

    public MagicEvent SendEvent()
    {
        if (eventToSend == null)
            return null;

        eventToSend.eventName = MagicEventName.activableEvent;
        eventToSend.canSendEvent = needToSendEvent;

        if(needToSendEvent)
            needToStopEvent = true;

        return eventToSend;
    }

    public void UseEvent()
    {
        MagicUtility.RunAtEndOfFrame(() =>
        {
            needToSendEvent = false;
            needToStopEvent = false;
        });
    }

    public void OnUpdate()
    {
        if (needToStopEvent)
        {
            needToSendEvent = false;
        }
    }

    public void Connect(ILinkedObject connectedObject)
    { }
}
