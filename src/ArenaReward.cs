/*
 * Base for an arena reward: on enable it shows the camera influence object, caches a wait of
 * delayToDisableInfluenceCam seconds and subscribes OnRewardOpen to the DeathManager's death
 * event. OnRewardOpen is empty here and is left for subclasses to override; unassigned
 * dependencies are looked up under the controller's root.
 */
using UnityEngine;

public class ArenaReward : MagicBehavior, IOnEnable, IOnDisable
{

    public int ArenaIndex { get; set; }
    public Animator animator;
    public GameObject cameraInfluence;
    public DeathManager deathManager;
    public DamageReceiver damageReceiver;


    public float delayToDisableInfluenceCam = .5f;
    protected WaitForSeconds delayCameraDisable;

    public virtual void OnEnableBehavior()
    {
        deathManager.OnDeath += OnRewardOpen;

        cameraInfluence.SetActive(true);
        // The WaitForSeconds is built only on the first enable and then reused, so changing the
        // delay afterwards has no effect.
        if (delayCameraDisable == null)
        {
            delayCameraDisable = new WaitForSeconds(delayToDisableInfluenceCam);        
        }
    }

    public virtual void OnDisableBehavior()
    {
        deathManager.OnDeath -= OnRewardOpen;
    }


    protected virtual void OnRewardOpen(DeathManager death)
    {

    }

    protected override void LinkAllDependencies()
    {
        if (deathManager == null)
        {
            deathManager = controller.transform.root.GetComponentInChildren<DeathManager>();        
        }
        if (damageReceiver == null)
        {
            damageReceiver = controller.transform.root.GetComponentInChildren<DamageReceiver>(true);
        }
    }

}
