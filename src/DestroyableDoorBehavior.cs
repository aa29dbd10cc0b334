/*
 * Opens the door once a hit leaves the damage receiver's health manager dead. The door subscribes
 * to OnReceiveHit only while enabled, after the base has restored its state. The open direction
 * comes from the side of the last hitter, and the receiver object is then switched off so it takes
 * no more hits.
 */
using UnityEngine;
/// <summary>
/// Destroyable logic for a destroyable door automaticly destroyed (to open) when HP is 0
/// </summary>
public class DestroyableDoorBehavior : BaseDoor
{
    public DamageReceiver damageReceiver;

    public override void Start()
    {
        base.Start();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        if (damageReceiver)
        {
            damageReceiver.OnReceiveHit += OnDamageReceive;
        }
    }
    public override void OnDisable()
    {
        base.OnDisable();
        if (damageReceiver)
        {
            damageReceiver.OnReceiveHit -= OnDamageReceive;
        }
    }

    public void OnDamageReceive(FightCollider collider)
    {
        if (damageReceiver.healthManager.IsDead)
        {
            float doorDir = 0;
            // A hitter left of the door gives direction 1, e.g. hitter x 4 and door x 6 gives -2 <
            // 0; otherwise 0.
            if (damageReceiver.lastFightCollider.transform.position.x - transform.position.x < 0)
            {
                doorDir = 1;
            }
            OpenDoor(true, doorDir);
            damageReceiver.gameObject.SetActive(false);
        }
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        // Falls back to the first DamageReceiver under the controller when none is assigned.
        if (damageReceiver == null)
        {
            damageReceiver = controller.GetComponentInChildren<DamageReceiver>();
        }
    }
}
