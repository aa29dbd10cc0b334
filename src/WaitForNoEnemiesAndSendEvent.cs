/*
 * Reports an activation event once a controller registry query finds no controller matching the
 * configured type and tag filters. SendEvent runs the check each time it is called. Link stores a
 * spawner-supplied object, and when needLinkFromSpawner is set no check runs until that object
 * exists. With triggerOnce the component disables itself after the first event it returns.
 */
using RenraNix.Link;
using UnityEngine;
using System.Collections.Generic;

public class WaitForNoEnemiesAndSendEvent : MonoBehaviour, ILinkedObject, INeedLinkFromSpawner
{
    [RegisterControllerCategory]
    public string controllerType = "None";

    [ControllerTagsList]
    public List<string> controllerTags = new List<string>();
    [ControllerTagsList]
    public List<string> excludeControllerTags = new List<string>();

    public bool needLinkFromSpawner;
    public bool triggerOnce = true;

    /// <summary>
    /// Reused list that receives the query results, so no new list is needed per call.
    /// </summary>
    List<MagicCustomController> buffer = new List<MagicCustomController>();

    GameObject linked;

    public void Connect(ILinkedObject receiverLinkedObject)
    {

    }

    public void Link(GameObject target)
    {
        linked = target;
    }

    public void ReceiveEvent(MagicEvent magicEvent)
    {
        
    }

    public MagicEvent SendEvent()
    {
        if (needLinkFromSpawner && !linked) return null;

        // The return value is taken as the number of matches, so zero or less means none remain: a
        // result of 0 yields an event, while 3 yields null.
        if (SingletonMagic<RegisterControllerHandler>.singleton.GetAllControllerByTypeWithTag(controllerType, controllerTags, excludeControllerTags, buffer) <= 0)
        {
            MagicEvent newEvent = new MagicEvent();
            newEvent.canSendEvent = true;
            newEvent.eventName = MagicEventName.activableEvent;
            
            if (triggerOnce)
            {
                // Clearing enabled is the only once-only step here, because SendEvent itself never
                // checks the enabled flag.
                enabled = false;
            }

            return newEvent;

        }
        return null;
    }

    public void UseEvent()
    {

    }
}
