/*
 * A linked output that starts a timeline cinematic on the player camera the first time it receives
 * an activation event. Later events are ignored until OnInstantiate clears the activated flag, so
 * an instance taken from the pool can fire again. It never sends events itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivateTimeline : RenraNix.GPETrigger , RenraNix.Link.ILinkedObject, Magic.Packages.MagicLoading.Runtime.Loading.IPooled
{
    public CustomTimelineCinematic customTimeline;

    public virtual void ReceiveEvent(RenraNix.Link.MagicEvent magicEvent)
    {
        if (magicEvent == null)
            return;

        if(magicEvent.eventName == MagicEventName.activableEvent && !activated )
        {
                CinematicManager.StartCinematic(customTimeline, SerializedSingletonMagic<CinematicManager>.singleton.playerCamera.CameraComp);
            activated = true;
        }
    }

    public RenraNix.Link.MagicEvent SendEvent()
    {
        return null;
    }

    public IEnumerator OnPrePool()
    {
        // Needs no preparation before pooling, so it finishes at once.
        yield return MagicSlicer.ReturnInstant;
    }

    public void OnInstantiate()
    {
        activated = false;
    }

    public void OnRelease()
    {}

    public void Connect(RenraNix.Link.ILinkedObject connectedObject)
    {
    }

    public void UseEvent()
    { }

    private bool activated;
    public enum ActivationType
    {
        Enable,//Actif
        Disable,//Non Actif
        Switch//Change d'etat
    }
}
