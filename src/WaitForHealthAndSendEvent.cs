/*
 * Watches the health manager of a linked object and, once its current life is at or below
 * lifeValueTrigger, answers SendEvent with an activation event. Link fetches the
 * ClassicHealthManager through the target's MagicCustomController.
 */
using UnityEngine;

public class WaitForHealthAndSendEvent : MonoBehaviour, INeedLinkFromSpawner, RenraNix.Link.ILinkedObject
{
    public GameObject toListen;
    public float lifeValueTrigger = 0.1f;
    public bool triggerOnce = true;
    ClassicHealthManager health;

    public void Connect(RenraNix.Link.ILinkedObject receiverLinkedObject)
    {

    }

    public void Link(GameObject target)
    {
        toListen = target;
        if(toListen)
            toListen.GetComponent<MagicCustomController>().TryGetSpecificBehavior(ref health);
    }

    public void ReceiveEvent(RenraNix.Link.MagicEvent magicEvent)
    {
        
    }

    public RenraNix.Link.MagicEvent SendEvent()
    {
        if(health && health.CurrentLife <= lifeValueTrigger)
        {
            RenraNix.Link.MagicEvent returnValue = new RenraNix.Link.MagicEvent();
            returnValue.canSendEvent = true;
            returnValue.eventName = MagicEventName.activableEvent;
            // With triggerOnce, the component disables itself but still returns this event.
            if (triggerOnce)
                enabled = false;
            return returnValue;
        }

        return null;
    }

    public void UseEvent()
    {

    }
}
