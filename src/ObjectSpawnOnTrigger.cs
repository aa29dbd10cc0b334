/*
 * A spawner that, on its first activation event, waits spawnDelay seconds of frame time and then
 * runs the inherited EffectiveSpawn, with toSpawnOnTrigger as its spawn list. The wait runs on the
 * shared CoroutineHandler singleton rather than on this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Magic.Packages.MagicLoading.Runtime.Loading;

public class ObjectSpawnOnTrigger : BasicObjectSpawner, RenraNix.Link.ILinkedObject
{
    public List<MagicAsset> toSpawnOnTrigger;
    public float spawnDelay;
    private bool activated;
    private float timer;

    public override List<MagicAsset> ToSpawn { get => toSpawnOnTrigger; set => value= toSpawnOnTrigger; }


    public void ReceiveEvent(RenraNix.Link.MagicEvent magicEvent)
    {
        if (magicEvent == null)
            return;

        // activated is never reset here, so later events are ignored.
        if (magicEvent.eventName == MagicEventName.activableEvent && !activated)
        {
            SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(EffectiveSpawnWithDellay());
            activated = true;
        }
    }

    public RenraNix.Link.MagicEvent SendEvent()
    {
        return null;
    }

    public void UseEvent() { }


    public IEnumerator EffectiveSpawnWithDellay()
    {
		float timer = spawnDelay;
        // The loop runs while timer >= 0, so a delay of 0 still waits one frame: 0 drops below
        // zero after the first yield.
        while (timer >= 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        yield return EffectiveSpawn();
    }

    public void Connect(RenraNix.Link.ILinkedObject receiverLinkedObject)
    {
    }
}
