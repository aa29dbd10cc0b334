/*
 * Hits, health and death. A FightCollider is what hits, with its weapon type and damage. A
 * DamageReceiver takes hits of the weapon types it accepts, hands the damage to its health manager
 * and reports the hit. When the health reaches zero, the DeathManager under the controller reports
 * the death and switches the controller's object off.
 */
using System;
using UnityEngine;

public class FightComponent : MonoBehaviour { }

public class FightCollider : MonoBehaviour
{
    public WeaponType weaponType = WeaponType.All;
    public float damage = 1;
    public FightComponent CurrentFightComponent => GetComponentInParent<FightComponent>();
}

public class ClassicHealthManager : MagicBehavior
{
    public float maxLife = 1;
    public float CurrentLife { get; private set; }
    public bool IsDead => CurrentLife <= 0;

    protected override void LinkAllDependencies()
    {
        CurrentLife = maxLife;
    }

    public void TakeDamage(float damage)
    {
        if (IsDead)
            return;

        CurrentLife = Mathf.Max(CurrentLife - damage, 0);
        if (IsDead)
        {
            DeathManager death = controller.GetComponentInChildren<DeathManager>(true);
            if (death)
                death.Die();
        }
    }
}

public class DeathManager : MagicBehavior
{
    public bool disableControllerOnDeath = true;
    public event Action<DeathManager> OnDeath;

    protected override void LinkAllDependencies() { }

    public void Die()
    {
        OnDeath?.Invoke(this);
        if (disableControllerOnDeath)
            controller.gameObject.SetActive(false);
    }
}

public class DamageReceiver : MagicBehavior
{
    /// <summary>
    /// Weapon types that can hit this receiver; a hit of another type is ignored.
    /// </summary>
    public WeaponType receivableWeapons = WeaponType.All;
    public ClassicHealthManager healthManager;
    public FightCollider lastFightCollider;
    public event Action<FightCollider> OnReceiveHit;

    protected override void LinkAllDependencies()
    {
        if (healthManager == null)
            healthManager = controller.GetComponentInChildren<ClassicHealthManager>(true);
    }

    /// <summary>
    /// Returns false when the hit's weapon type is not accepted.
    /// </summary>
    public bool ReceiveHit(FightCollider hitter)
    {
        if ((hitter.weaponType & receivableWeapons) == 0)
            return false;

        lastFightCollider = hitter;
        if (healthManager)
            healthManager.TakeDamage(hitter.damage);
        OnReceiveHit?.Invoke(hitter);
        return true;
    }
}

/// <summary>
/// The animator of a controller, with triggers that clear themselves after a delay.
/// </summary>
public class ControllerAnimation : MagicBehavior
{
    public Animator animator;

    protected override void LinkAllDependencies()
    {
        if (animator == null)
            animator = controller.GetComponentInChildren<Animator>(true);
    }

    public void SetFloat(int id, float value) { animator.SetFloat(id, value); }

    public void SetTriggerAndReset(int id, float resetDelay)
    {
        animator.SetTrigger(id);
        Magic.Helpers.MagicUtility.RunAfter(() => animator.ResetTrigger(id), resetDelay);
    }
}

/// <summary>
/// A visual effect placed at an offset from its character.
/// </summary>
public class CharacterFX : MonoBehaviour
{
    public Vector3 Offset { get; set; }
}
