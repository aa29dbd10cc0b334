/*
 * Fills the shop's slot triggers. Each slot uses shopList, or an additional list when its override
 * index is set. Fixed lists put item i in slot i and hide slots with no item, while random lists
 * draw with a new seed each time and redraw any slot whose item is already shown, hiding it once
 * every item is shown. Slots fill at play start and again when a random list changes or flags
 * switch a slot's list.
 */
using Magic;
using RenraNix;
using RenraNix.Link;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InGameShop : BasicObjectSpawner, ILootable, IFlagable
{
    public bool reInitLootsOnRandomListChange = true;

    protected List<BuyableItem> randomBuyable = new List<BuyableItem>();
    protected List<ObjectAndWeight> randomListObjSelected = new List<ObjectAndWeight>();
    public ShopItemListData shopList;

    public ShopItemListData[] additionnalShopLists;

    public List<InGameShopItemTrigger> shopItemList;

    private List<BuyableItem> currentItemList;
    /// <summary>
    /// Items already placed by random draws. It is cleared before each full refill, so duplicates
    /// are checked only within one pass.
    /// </summary>
    List<BuyableItem> alreadyAdded = new List<BuyableItem>();
    /// <summary>
    /// Added to ID for each random draw and never reset, so every draw, across refills too, uses a
    /// new seed.
    /// </summary>
    private int lootIdCpt;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
    }

    public void Start()
    {
        if (Application.isPlaying)
        {
            InitLoot();

            // Subscribing needs shopList and every additional list to have a randomItemList,
            // classic ones included.
            RandomList list = GetList();
            list.OnRandomListChanged += OnListChange;
            for (int i = 0; i < additionnalShopLists.Length; i++)
            {
                RandomList addList = additionnalShopLists[i].randomItemList;
                addList.OnRandomListChanged += OnListChange;
            }

        }


    }

    protected virtual void InitLoot()
    {
        if (Application.isPlaying)
        {
            for (int i = 0; i < shopItemList.Count; i++)
            {
                // An override index of -1 or below selects shopList; any other value indexes
                // additionnalShopLists.
                ShopItemListData wantedShopList = shopItemList[i].CurrentOverrideShopList > -1 ? additionnalShopLists[shopItemList[i].CurrentOverrideShopList] : shopList;

                if (wantedShopList.type == ShopItemListData.ShopListType.Classic)
                {
                    // The list has one entry per slot, so currentItemList[i] exists and is null
                    // past the fixed items; with 3 slots and 2 items the third slot is hidden.
                    currentItemList = wantedShopList.GetShopList(shopItemList.Count, GetCurrentRandom(ID));

                    if (currentItemList[i] != null)
                    {
                        shopItemList[i].AssociatedBuyableItem = currentItemList[i];
                    }
                    else
                    {
                        shopItemList[i].controller.gameObject.SetActive(false);
                    }
                }
                else if (wantedShopList.type == ShopItemListData.ShopListType.Random)
                {
                    lootIdCpt++;
                    currentItemList = GetChosenOnes(ID + lootIdCpt, wantedShopList);
                    BuyableItem currentSelected = currentItemList.FirstOrDefault();
                    if (currentSelected != null)
                    {
                        // An item already shown is drawn again while the list holds one not shown
                        // yet; otherwise the slot is hidden.
                        if (alreadyAdded.Contains(currentSelected))
                        {
                            if (wantedShopList.randomItemList.objects.Exists(o => o.weight > 0 && !alreadyAdded.Contains(o.obj as BuyableItem)))
                                i--;
                            else
                                shopItemList[i].controller.gameObject.SetActive(false);
                        }
                        else
                        {
                            shopItemList[i].AssociatedBuyableItem = currentSelected;
                            alreadyAdded.Add(currentSelected);
                        }

                    }
                    else
                    {
                        shopItemList[i].controller.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    protected List<BuyableItem> GetChosenOnes(int localID, ShopItemListData shopItemListData)
    {
        System.Random rand = GetCurrentRandom(localID);

        List<BuyableItem> chosenOnes = null;

        if (shopItemListData.randomItemList)
        {
            chosenOnes = GetBuyable(rand, shopItemListData.randomItemList);
        }

        return chosenOnes;
    }


    #region Boutton refresh list

    #region DynamicRef
    /// <summary>
    /// A destroyed shop compares equal to null in Unity, so it only unsubscribes from all lists; a
    /// live shop refills only when reInitLootsOnRandomListChange is set.
    /// </summary>
    public void OnListChange()
    {
        if (this == null)
        {
            RandomList list = GetList();
            list.OnRandomListChanged -= OnListChange;

            for (int i = 0; i < additionnalShopLists.Length; i++)
            {
                RandomList addList = additionnalShopLists[i].randomItemList;
                addList.OnRandomListChanged -= OnListChange;
            }
        }
        else if (reInitLootsOnRandomListChange)
        {
            alreadyAdded.Clear();
            InitLoot();


        }
    }


    public RandomList GetList()
    {
        return shopList.randomItemList;
    }
    #endregion


    #endregion
    public void DoLoot()
    {
    }

    public void SetThisFlags(List<Flag> flags)
    {
        for (int i = 0; i < shopItemList.Count; i++)
        {
            // Each slot whose override choice reports a change starts a full refill, so several
            // changed slots refill the shop several times in one call.
            if (shopItemList[i].ChooseCurrentOverrideShopList(flags))
            {
                alreadyAdded.Clear();
                InitLoot();
               
            }
        }
    }
}
