/*
 * Opens the door on the first hit its damage receiver reports, with no health check. The direction
 * is taken from the side of the last hitter, and the receiver object is then switched off.
 */
using UnityEngine;
/// <summary>
/// Logic for a weapon door automaticly destroyed (to open) when hit
/// </summary>
public class WeaponDoorBehavior : BaseDoor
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
        float doorDir = 0;
        // A hitter left of the door gives direction 1, e.g. hitter x 2 and door x 5 gives -3 < 0;
        // otherwise 0.
        if (damageReceiver.lastFightCollider.transform.position.x - transform.position.x < 0)
        {
            doorDir = 1;
        }

        OpenDoor(true, doorDir);
        damageReceiver.gameObject.SetActive(false);
    }
}
