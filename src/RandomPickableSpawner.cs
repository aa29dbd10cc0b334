/*
 * Spawns pickable items. OnStart requests the pickable prefab, and when doOnStart is set DoLoot
 * waits until the prefab is ready. It then spawns one instance for each non-null entry of
 * RandomBuyable, at positionToLoot or at its own position. Each instance gets the actions of the
 * matching randomListObjSelected entry, ApplyOnSpawned and its buyable item. Changes to the random
 * list reload the items needed.
 */
using Magic;
using RenraNix;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System;
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class RandomPickableSpawner : BasicObjectSpawner, ILootable, IOnStart
{
    public bool doOnStart = true;
    public RandomList buyableRandomList;

    private List<BuyableItem> randomBuyable = new List<BuyableItem>();
    public List<BuyableItem> RandomBuyable { get => randomBuyable; protected set => randomBuyable = value; }
    protected List<ObjectAndWeight> randomListObjSelected = new List<ObjectAndWeight>();
    public DamageReceiver damageReceiver;
    public Transform positionToLoot;

    void SetPrefabIDZero()
    {

    }

    protected override void GenerateUniqueID()
    {
        // Any value from Int32.MinValue up to but not including Int32.MaxValue, since the integer
        // Random.Range leaves out its upper bound.
        ID = UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue);
    }

    /// <summary>
    /// Seeds a System.Random from localID through GetCurrentRandom and draws from
    /// buyableRandomList; the result is null when no list is assigned.
    /// </summary>
    protected List<BuyableItem> GetChosenOnes(int localID)
    {
        System.Random rand = GetCurrentRandom(localID);

        List<BuyableItem> chosenOnes = null;

        if (buyableRandomList)
        {
            chosenOnes = GetBuyable(rand, buyableRandomList, randomListObjSelected);
        }

        return chosenOnes;
    }

    public RandomList GetList()
    {
        return buyableRandomList;
    }

    public override void OnAwake()
    {
        base.OnAwake();

        // buyableRandomList must be assigned here, because the subscription reads it directly.
        buyableRandomList.OnRandomListChanged += OnListChange;
    }

    public void OnDestroy()
    {
        if (buyableRandomList != null && buyableRandomList.OnRandomListChanged != null)
            buyableRandomList.OnRandomListChanged -= OnListChange;
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        // ID is reset to 0 after the base link step, so GetDynamicReferences seeds its draws from
        // 0 unless ID is changed later.
        ID = 0;

        // Falls back to the first DamageReceiver under the controller. OnSpawnedPickable reads its
        // last fight collider for ejection actions.
        if (damageReceiver == null)
            damageReceiver = controller.GetComponentInChildren<DamageReceiver>();
    }

    public override List<MagicAsset> GetDynamicReferences()
    {
        List<BuyableItem> chosenOnes = GetChosenOnes(ID);

        RandomBuyable = chosenOnes ?? new List<BuyableItem>();
        List<MagicAsset> dynamicRefs = new List<MagicAsset>();

        // Loading is skipped in edit mode, where this component also runs because of
        // ExecuteInEditMode; null items are skipped too.
        if (Application.isPlaying)
        {
            for (int i = 0; i < chosenOnes.Count; i++)
            {
                if (chosenOnes[i] != null)
                    chosenOnes[i].LoadNeeded();
            }
        }

        return dynamicRefs;
    }

    /// <summary>
    /// index is the position in RandomBuyable and is also used to read randomListObjSelected, so
    /// the two lists must stay aligned.
    /// </summary>
    public void OnSpawnedPickable(GameObject instance, int index)
    {

        MagicCustomController component = instance.GetComponent<MagicCustomController>();

        if (component)
        {
            if (randomListObjSelected[index].toApply != null)
            {
                for (int j = 0; j < randomListObjSelected[index].toApply.Length; j++)
                {
                    if (randomListObjSelected[index].toApply[j])
                    {

                        // Ejection actions first start the instance's state machine. They then get
                        // its EjectionManager and the fight component of the damage receiver's
                        // last fight collider, or null when there is none.
                        if (randomListObjSelected[index].toApply[j] is EjectOnApplyDamage)
                        {
                            if (component.TryGetSpecificBehavior<Magic.StateMachine.StateMachine>(out var sm))
                            {
                                sm.OnStart();
                            }
                            if (component.TryGetSpecificBehavior(out EjectionManager em))
                            {
                                randomListObjSelected[index].toApply[j].Action(em, damageReceiver && damageReceiver.lastFightCollider ? damageReceiver.lastFightCollider.CurrentFightComponent : null);
                            }
                        }
                        else
                        {
                            randomListObjSelected[index].toApply[j].Action(component);
                        }
                    }
                }
            }

        }

        if (component)
        {
            InGameShopItemTrigger shopItemTrigger = component.GetComponentInChildren<InGameShopItemTrigger>();


            if (shopItemTrigger)
            {
                shopItemTrigger.JustLooted = true;
            }
        }
    }

    public void OnStart()
    {
        // The load is requested before DoLoot so that AllReady can report the prefab ready.
        SingletonNoEdit<ResourceLoader>.singleton.LoadSingle(SingletonSerializedScriptableObject<GenericUIObjectsList>.Instance.pickablePrefab);

        if (doOnStart)
            DoLoot();
    }
    public virtual void DoLoot()
    {
        // The wait runs as a coroutine on the CoroutineHandler singleton rather than on this
        // object, and it spawns once AllReady returns true.
        SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(MagicUtility.RunWhenTrue(
            () =>
            {
                EffectiveRandomSpawn();
            }, () => { return AllReady(); }
        ));
    }

    bool AllReady()
    {
        return ResourceManager.IsAssetReadyToSpawn(SingletonSerializedScriptableObject<GenericUIObjectsList>.Instance.pickablePrefab);
    }

    void EffectiveRandomSpawn()
    {
        for (int i = 0; i < randomBuyable.Count; i++)
        {
            if (randomBuyable[i])
            {
                (GameObject, PooledObject) spawnable = PoolManager.Instantiate(SingletonSerializedScriptableObject<GenericUIObjectsList>.Instance.pickablePrefab,
                positionToLoot != null ? positionToLoot.transform.position : transform.position);

                if (spawnable.Item1)
                {
                    OnSpawnedPickable(spawnable.Item1, i);

                    MagicCustomController controller = spawnable.Item1.GetComponentInChildren<MagicCustomController>();

                    if (controller)
                    {
                        ApplyOnSpawned(controller);

                        if (controller.TryGetSpecificBehavior(out InGameShopItemTrigger trigger))
                            trigger.AssociatedBuyableItem = randomBuyable[i];

                    }

                }


            }
        }

    }


    public void OnListChange()
    {
        // Unity compares a destroyed object equal to null, so a change that reaches a destroyed
        // spawner only unsubscribes it; a live spawner reloads its dynamic references.
        if (this == null)
        {
            var list = GetList();



            list.OnRandomListChanged -= OnListChange;
        }
        else
            GetDynamicReferences();
    }
}
