/*
 * Items to buy and the spawners that hand them out. A RandomList draws entries by weight; a
 * spawner draws its items from a list with a seeded random, loads and spawns its objects, and
 * applies its actions to what it spawned. A shop slot sells its item to a player who has the
 * money, gives it, and reports the purchase as a game-run event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Magic.Gameplay.GameRunEvents;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class BuyableItem : ScriptableObject
{
    public int price;
    public MagicAsset asset;
    /// <summary>
    /// Run on the buyer's controller when the item is given.
    /// </summary>
    public List<GameAction> onGiven = new List<GameAction>();

    public void LoadNeeded()
    {
        SingletonNoEdit<ResourceLoader>.singleton.LoadSingle(asset);
    }

    public void Give(MonoBehaviour buyer)
    {
        Debug.Log("[shop] " + name + " given to " + buyer.name);
        onGiven.Execute(buyer);
    }
}

[Serializable]
public class ObjectAndWeight
{
    public UnityEngine.Object obj;
    public int weight = 1;
    /// <summary>
    /// Applied to what is spawned for this entry.
    /// </summary>
    public GameAction[] toApply;
}

public class RandomList : ScriptableObject
{
    public List<ObjectAndWeight> objects = new List<ObjectAndWeight>();
    /// <summary>
    /// How many entries a draw picks; an entry may come more than once.
    /// </summary>
    public int count = 1;
    public Action OnRandomListChanged;

    public List<ObjectAndWeight> Pick(System.Random rand)
    {
        List<ObjectAndWeight> picked = new List<ObjectAndWeight>();
        int total = 0;
        foreach (ObjectAndWeight entry in objects)
            total += Math.Max(0, entry.weight);
        for (int n = 0; n < count && total > 0; n++)
        {
            int roll = rand.Next(total);
            foreach (ObjectAndWeight entry in objects)
            {
                roll -= Math.Max(0, entry.weight);
                if (roll < 0)
                {
                    picked.Add(entry);
                    break;
                }
            }
        }
        return picked;
    }

    public void Add(ObjectAndWeight entry)
    {
        objects.Add(entry);
        OnRandomListChanged?.Invoke();
    }
}

public interface ILootable
{
    RandomList GetList();
    void DoLoot();
}

public class BasicObjectSpawner : MagicBehavior, IOnAwake
{
    public int ID;
    public List<GameAction> toApplyOnSpawned = new List<GameAction>();
    public virtual List<MagicAsset> ToSpawn { get; set; } = new List<MagicAsset>();

    protected override void LinkAllDependencies()
    {
        if (ID == 0)
            GenerateUniqueID();
    }

    /// <summary>
    /// Starts loading what this spawner will need.
    /// </summary>
    public virtual void OnAwake()
    {
        foreach (MagicAsset asset in GetDynamicReferences())
            SingletonNoEdit<ResourceLoader>.singleton.LoadSingle(asset);
    }

    protected virtual void GenerateUniqueID()
    {
        ID = UnityEngine.Random.Range(1, int.MaxValue);
    }

    protected System.Random GetCurrentRandom(int seed)
    {
        return new System.Random(seed);
    }

    /// <summary>
    /// Draws from the list, or from this lootable's own list, and keeps the drawn entries in
    /// selected when given.
    /// </summary>
    protected List<BuyableItem> GetBuyable(System.Random rand, RandomList list = null, List<ObjectAndWeight> selected = null)
    {
        list = list ?? (this as ILootable)?.GetList();
        List<BuyableItem> items = new List<BuyableItem>();
        selected?.Clear();
        if (list == null)
            return items;
        foreach (ObjectAndWeight entry in list.Pick(rand))
        {
            items.Add(entry.obj as BuyableItem);
            selected?.Add(entry);
        }
        return items;
    }

    public virtual List<MagicAsset> GetDynamicReferences()
    {
        return ToSpawn ?? new List<MagicAsset>();
    }

    public void ApplyOnSpawned(MagicCustomController spawned)
    {
        toApplyOnSpawned.Execute(spawned);
    }

    /// <summary>
    /// Spawns each asset of ToSpawn here once it is loaded, and hands each spawned object to
    /// every INeedLinkFromSpawner under this spawner.
    /// </summary>
    public IEnumerator EffectiveSpawn()
    {
        foreach (MagicAsset asset in ToSpawn)
        {
            SingletonNoEdit<ResourceLoader>.singleton.LoadSingle(asset);
            while (!ResourceManager.IsAssetReadyToSpawn(asset))
                yield return null;
            (GameObject go, PooledObject pooled) = PoolManager.Instantiate(asset, transform.position);
            if (go)
                foreach (INeedLinkFromSpawner needLink in GetComponentsInChildren<INeedLinkFromSpawner>(true))
                    needLink.Link(go);
            MagicCustomController spawned = go ? go.GetComponentInChildren<MagicCustomController>() : null;
            if (spawned)
                ApplyOnSpawned(spawned);
        }
    }
}

public class GenericUIObjectsList : SingletonSerializedScriptableObject<GenericUIObjectsList>
{
    public MagicAsset pickablePrefab;
}

public class InGameShopItemUI : Magic.UI.UIModule
{
    public BuyableItem associatedItem;
}

/// <summary>
/// A shop slot. Its list is the shop's own, or the additional list of the first of its flags that
/// is set.
/// </summary>
public class InGameShopItemTrigger : InputListenerTrigger
{
    public List<Flag> overrideShopListFlags = new List<Flag>();
    public GameRunEventCreator buyEventCreator;

    public BuyableItem AssociatedBuyableItem { get; set; }
    public bool JustLooted { get; set; }
    public int CurrentOverrideShopList { get; private set; } = -1;

    /// <summary>
    /// Returns true when the choice changed.
    /// </summary>
    public bool ChooseCurrentOverrideShopList(List<Flag> flags)
    {
        int chosen = overrideShopListFlags.FindIndex(flag => flags.Contains(flag));
        bool changed = chosen != CurrentOverrideShopList;
        CurrentOverrideShopList = chosen;
        return changed;
    }

    protected override void Activate(UserControllableSimple obj)
    {
        base.Activate(obj);
        Buy(obj);
    }

    /// <summary>
    /// Returns false when there is nothing to buy or the money is short.
    /// </summary>
    public bool Buy(UserControllableSimple buyer)
    {
        BuyableItem item = AssociatedBuyableItem;
        GameRun run = SingletonNoEdit<GameRun>.singleton;
        if (item == null)
            return false;
        if (run.money < item.price)
        {
            Debug.Log("[shop] not enough money for " + item.name + ": " + run.money + " < " + item.price);
            return false;
        }
        run.money -= item.price;
        item.Give(buyer.controller);
        if (buyEventCreator)
            run.RaiseEvent(buyEventCreator.CreateGameRunEvent(item.price, this, buyer));
        AssociatedBuyableItem = null;
        return true;
    }
}
