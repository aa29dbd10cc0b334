// In-game shop and pickables: a shop draws three items by weight, the player buys twice (the
// second time without enough money), an upgrade switches the shop to its upgraded list, and a
// broken pot spawns a weighted pick of pickables where it stands.
using System.Collections.Generic;
using System.Linq;
using Magic.Gameplay.GameRunEvents;
using Magic.Packages.MagicLoading.Runtime.Loading;
using RenraNix.GameRunEvents;
using UnityEngine;

/// <summary>
/// Builds the items, lists and slots for Run and drives one shop, an upgrade and a pot through
/// frames, logging the money, the offer and each run event along the way.
/// </summary>
public static class ShopJob
{
    /// <summary>
    /// Creates the item asset in memory with its name and price, and adds one log action to its
    /// onGiven list so that the log names the item when that list is applied.
    /// </summary>
    public static BuyableItem Item(string name, int price)
    {
        BuyableItem item = ScriptableObject.CreateInstance<BuyableItem>();
        item.name = name;
        item.price = price;
        item.onGiven.Add(LogAction.Make(name + " goes to the bag"));
        return item;
    }

    /// <summary>
    /// Builds a random list that draws count entries; each tuple becomes one ObjectAndWeight
    /// holding the item and its weight. With count 0 and no tuples, as for the upgraded offer, the
    /// list is empty.
    /// </summary>
    public static RandomList Weighted(int count, params (BuyableItem item, int weight)[] entries)
    {
        RandomList list = ScriptableObject.CreateInstance<RandomList>();
        list.count = count;
        list.objects.AddRange(entries.Select(e => new ObjectAndWeight { obj = e.item, weight = e.weight }));
        return list;
    }

    /// <summary>
    /// A slot the player buys from by using it.
    /// </summary>
    public static InGameShopItemTrigger Slot(string name, Vector3 position, GameRunEventCreator onBuy, params Flag[] overrideFlags)
    {
        // The slot takes its components from DialogsJob's NPC setup, and its collider is then set
        // to a one-unit square.
        InGameShopItemTrigger slot = DialogsJob.Npc<InGameShopItemTrigger>(name, position);
        slot.GetComponent<BoxCollider2D>().size = new Vector2(1, 1);
        slot.buyEventCreator = onBuy;
        // Only the slots given flags list them here; Slot3 and the upgrade slot pass none.
        slot.overrideShopListFlags.AddRange(overrideFlags);
        slot.gameObject.SetActive(true);
        return slot;
    }

    /// <summary>
    /// A pot that spawns the pickables it draws from the list where it stands, each thrown up.
    /// </summary>
    public static RandomPickableSpawner Pot(Vector3 position, RandomList list)
    {
        // The template is created inactive before any component is added, so Unity runs none of
        // their Awake or OnEnable on it.
        GameObject pickable = new GameObject("Pickable");
        pickable.SetActive(false);
        // This controller type is the key that Run later passes to GetAllControllerByTypeWithTag
        // to find the spawned pickables.
        pickable.AddComponent<MagicCustomController>().controllerType = "Pickable";
        pickable.AddComponent<Rigidbody2D>().gravityScale = 0;
        pickable.AddComponent<Magic.StateMachine.StateMachine>();
        pickable.AddComponent<EjectionManager>();
        pickable.AddComponent<InputListener>();
        // Run reads JustLooted and AssociatedBuyableItem from this component on each spawned
        // pickable.
        pickable.AddComponent<InGameShopItemTrigger>();
        // The prefab sits on a shared instance, so each call to Pot replaces it for every spawner.
        GenericUIObjectsList.Instance.pickablePrefab = ScriptableObject.CreateInstance<MagicAsset>();
        GenericUIObjectsList.Instance.pickablePrefab.prefab = pickable;

        GameObject pot = Level.Make("Pot", position);
        pot.AddComponent<MagicCustomController>();
        RandomPickableSpawner spawner = pot.AddComponent<RandomPickableSpawner>();
        spawner.buyableRandomList = list;
        // The caller's list is changed in place: each entry present now gets a one-element toApply
        // array with its own EjectOnApplyDamage.
        foreach (ObjectAndWeight entry in list.objects)
            entry.toApply = new GameAction[] { ScriptableObject.CreateInstance<EjectOnApplyDamage>() };
        pot.SetActive(true);
        return spawner;
    }

    public static void Run()
    {
        GameRun run = SingletonNoEdit<GameRun>.singleton;
        // With 100 money, any single item at 30, 50 or 80 is within reach, and the sword at 120
        // never is.
        run.money = 100;
        BuyableItem potion = Item("Potion", 30), bomb = Item("Bomb", 50), shield = Item("Shield", 80), sword = Item("Sword", 120);
        BuyableItem upgrade = Item("ShopUpgrade", 20);

        BuyShopItemGameRunEventFilterData boughtPotion = ScriptableObject.CreateInstance<BuyShopItemGameRunEventFilterData>();
        // Only this filter is given an item; the upgrade filter below is left as created, and both
        // are tested against every run event in the handler.
        boughtPotion.itemDataCheck.item = potion;
        UpgradeShopGameRunEventFilterData upgraded = ScriptableObject.CreateInstance<UpgradeShopGameRunEventFilterData>();
        // The same flag object is passed to Slot1 and Slot2 and is later set on the shop by the
        // event handler.
        Flag shopUpgraded = ScriptableObject.CreateInstance<Flag>();
        shopUpgraded.name = "ShopUpgraded";

        ShopItemListData offer = ScriptableObject.CreateInstance<ShopItemListData>();
        offer.type = ShopItemListData.ShopListType.Random;
        // The weights add up to 11, and the list is set to draw one entry.
        offer.randomItemList = Weighted(1, (potion, 5), (bomb, 3), (shield, 2), (sword, 1));
        ShopItemListData upgradedOffer = ScriptableObject.CreateInstance<ShopItemListData>();
        upgradedOffer.classicItemList = new List<BuyableItem> { sword, shield };
        // The upgraded offer takes its items from the classic list, sword and shield, and has an
        // empty random list.
        upgradedOffer.randomItemList = Weighted(0);

        GameObject shopObj = Level.Make("Shop", new Vector3(0, 900));
        shopObj.AddComponent<MagicCustomController>();
        InGameShop shop = shopObj.AddComponent<InGameShop>();
        shop.ID = 7;
        shop.shopList = offer;
        shop.additionnalShopLists = new[] { upgradedOffer };
        // The three shop slots share this one buy event creator.
        BuyShopItemGameRunEventCreator buyEvent = ScriptableObject.CreateInstance<BuyShopItemGameRunEventCreator>();
        shop.shopItemList = new List<InGameShopItemTrigger>
        {
            Slot("Slot1", new Vector3(0, 900), buyEvent, shopUpgraded),
            Slot("Slot2", new Vector3(3, 900), buyEvent, shopUpgraded),
            Slot("Slot3", new Vector3(6, 900), buyEvent),
        };
        // The upgrade slot is kept out of shopItemList, so Offer never prints it and the purchase
        // loop never picks it; its item is assigned directly on the next line.
        InGameShopItemTrigger upgradeSlot = Slot("UpgradeSlot", new Vector3(9, 900), ScriptableObject.CreateInstance<UpgradeShopGameRunEventCreator>());
        upgradeSlot.AssociatedBuyableItem = upgrade;
        shopObj.SetActive(true);

        // The run's progression: a shop upgrade sets its flag on the shop.
        run.OnGameRunEvent += evt =>
        {
            // Both filters are evaluated for every event, so each event logs both results even
            // when it matches neither.
            Debug.Log($"  [run event] {evt.GetType().Name} value {evt.value}: bought a potion {boughtPotion.IsEventValid(evt)}, shop upgrade {upgraded.IsEventValid(evt)}");
            // Only an event that passes the upgrade filter sets the flag, passed as a one-element
            // list.
            if (upgraded.IsEventValid(evt))
                shop.SetThisFlags(new List<Flag> { shopUpgraded });
        };
        Level.Frames(1);
        // A slot with no item prints a dash. The check uses Unity's object truth test, so a
        // destroyed item also counts as none.
        void Offer(string when) => Debug.Log($"{when}: money {run.money}, offer " + string.Join(", ", shop.shopItemList.Select(s => s.AssociatedBuyableItem ? s.AssociatedBuyableItem.name + " " + s.AssociatedBuyableItem.price : "-")));
        Offer("shop open");

        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(-5, 900));
        // Slots are sorted by item price, lowest first, and only the two cheapest are visited; the
        // sort runs once before the first purchase.
        foreach (InGameShopItemTrigger slot in shop.shopItemList.OrderBy(s => s.AssociatedBuyableItem.price).Take(2))
        {
            player.transform.position = slot.transform.position;
            // Two frames pass between placing the player on the slot and pressing use.
            Level.Frames(2);
            Debug.Log($"player uses {slot.name} ({slot.AssociatedBuyableItem.name})");
            player.PressUse();
        }
        Offer("after two tries");

        player.transform.position = upgradeSlot.transform.position;
        Level.Frames(2);
        Debug.Log("player buys the shop upgrade");
        player.PressUse();
        Offer("upgraded shop");

        // A pot that spawns two weighted pickables, thrown up, each sold for its item.
        Pot(new Vector3(20, 900), Weighted(2, (potion, 3), (bomb, 1)));
        // Five frames pass between placing the pot and collecting the spawned pickables.
        Level.Frames(5);
        List<MagicCustomController> spawned = new List<MagicCustomController>();
        // The two empty tag lists are passed to the call along with the "Pickable" type; the
        // matching controllers are added to spawned.
        SingletonMagic<RegisterControllerHandler>.singleton.GetAllControllerByTypeWithTag("Pickable", new List<string>(), new List<string>(), spawned);
        foreach (InGameShopItemTrigger loot in spawned.Select(c => c.GetComponent<InGameShopItemTrigger>()).Where(t => t.JustLooted))
            Debug.Log($"pot loot: {loot.AssociatedBuyableItem.name} at {loot.transform.position}, velocity {loot.GetComponent<Rigidbody2D>().velocity}");
    }
}
