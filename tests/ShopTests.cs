/*
 * Covers three shop behaviours. Buying from InGameShopItemTrigger slots spends GameRun money and
 * raises game run events. InGameShop fills its slots from a random list and switches to a fixed
 * list when a flag is set. A pot spawns the items it drew as pickables. The tests read results
 * from slots, the GameRun singleton and the RegisterControllerHandler singleton, and Dispose
 * clears the level after each one.
 */
using System.Collections.Generic;
using System.Linq;
using Magic.Gameplay.GameRunEvents;
using RenraNix.GameRunEvents;
using UnityEngine;
using Xunit;

public class ShopTests : System.IDisposable
{
    public void Dispose() => Level.Clear();

    [Fact]
    public void BuyingTakesTheMoneyGivesTheItemAndRaisesItsEventOnlyWhenAffordable()
    {
        GameRun run = SingletonNoEdit<GameRun>.singleton;
        // Money 50 and price 30: the first purchase leaves 20, below the potion's price. The
        // second slot can't be bought, so only one event is recorded, and it passes the potion
        // filter.
        run.money = 50;
        BuyableItem potion = ShopJob.Item("Potion", 30);
        InGameShopItemTrigger first = ShopJob.Slot("A", new Vector3(0, 1000), ScriptableObject.CreateInstance<BuyShopItemGameRunEventCreator>());
        InGameShopItemTrigger second = ShopJob.Slot("B", new Vector3(5, 1000), ScriptableObject.CreateInstance<BuyShopItemGameRunEventCreator>());
        // Both slots hold the same potion. Buying clears the first slot to null, while the
        // unbought second slot keeps it.
        first.AssociatedBuyableItem = second.AssociatedBuyableItem = potion;
        BuyShopItemGameRunEventFilterData filter = ScriptableObject.CreateInstance<BuyShopItemGameRunEventFilterData>();
        filter.itemDataCheck.item = potion;
        List<bool> events = new List<bool>();
        // Each game run event is recorded as whether the potion filter accepts it.
        System.Action<GameRunEvent> listen = evt => events.Add(filter.IsEventValid(evt));
        run.OnGameRunEvent += listen;
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(0, 1000));
        Level.Frames(2);

        player.PressUse();
        player.transform.position = new Vector3(5, 1000);
        Level.Frames(2);
        player.PressUse();
        run.OnGameRunEvent -= listen;

        Assert.Equal(20, run.money);
        Assert.Null(first.AssociatedBuyableItem);
        Assert.Same(potion, second.AssociatedBuyableItem);
        Assert.Equal(new[] { true }, events);
    }

    [Fact]
    public void RandomSlotsHoldDistinctItemsOrHideUntilAFlagSwitchesThemToTheFixedList()
    {
        BuyableItem a = ShopJob.Item("A", 1), b = ShopJob.Item("B", 1), c = ShopJob.Item("C", 1);
        ShopItemListData random = ScriptableObject.CreateInstance<ShopItemListData>();
        random.type = ShopItemListData.ShopListType.Random;
        random.randomItemList = ShopJob.Weighted(1, (a, 1), (b, 1));
        ShopItemListData fixedList = ScriptableObject.CreateInstance<ShopItemListData>();
        fixedList.classicItemList = new List<BuyableItem> { c };
        fixedList.randomItemList = ShopJob.Weighted(0);
        Flag flag = ScriptableObject.CreateInstance<Flag>();
        GameObject go = Level.Make("Shop", new Vector3(0, 1100));
        go.AddComponent<MagicCustomController>();
        InGameShop shop = go.AddComponent<InGameShop>();
        shop.shopList = random;
        shop.additionnalShopLists = new[] { fixedList };
        // Three slots share one flag, but the random list offers only two items.
        shop.shopItemList = Enumerable.Range(0, 3).Select(i => ShopJob.Slot("S" + i, new Vector3(i * 3, 1100), null, flag)).ToList();
        go.SetActive(true);
        Level.Frames(1);
        // The first two slots get a and b in either order, never the same item twice, and the
        // third slot is hidden.
        Assert.Equal(new[] { a, b }, shop.shopItemList.Take(2).Select(s => s.AssociatedBuyableItem).OrderBy(i => i.name));
        Assert.False(shop.shopItemList[2].gameObject.activeSelf);

        // Setting the slots' flag switches them to the fixed list. Its only item, c, fills slot 0
        // and hides slot 1.
        shop.SetThisFlags(new List<Flag> { flag });

        Assert.Same(c, shop.shopItemList[0].AssociatedBuyableItem);
        Assert.False(shop.shopItemList[1].gameObject.activeSelf);
    }

    [Fact]
    public void PotDropsTheItemsItDrewWhereItStandsThrownUp()
    {
        BuyableItem a = ShopJob.Item("A", 1), b = ShopJob.Item("B", 1);
        // The pot draws two items. Each pickable it spawns must carry one of them, in
        // RandomBuyable order, at x 0 with upward velocity.
        RandomPickableSpawner pot = ShopJob.Pot(new Vector3(0, 1200), ShopJob.Weighted(2, (a, 1), (b, 1)));
        Level.Frames(5);
        List<MagicCustomController> spawned = new List<MagicCustomController>();
        SingletonMagic<RegisterControllerHandler>.singleton.GetAllControllerByTypeWithTag("Pickable", new List<string>(), new List<string>(), spawned);
        List<BuyableItem> dropped = spawned.Select(c => c.GetComponent<InGameShopItemTrigger>().AssociatedBuyableItem).ToList();
        bool thrownUpHere = spawned.TrueForAll(c => c.transform.position.x == 0 && c.GetComponent<Rigidbody2D>().velocity.y > 0);
        // The results are copied and the pickables destroyed before any assert, so they are gone
        // even when an assert fails.
        spawned.ForEach(c => Object.Destroy(c.gameObject));

        Assert.Equal(2, dropped.Count);
        Assert.Equal(pot.RandomBuyable, dropped);
        Assert.True(thrownUpHere);
    }
}
