/*
 * Describes what a shop offers, as a fixed ordered list or a random list. GetShopList builds only
 * fixed lists and returns null for the random type; InGameShop draws from randomItemList itself.
 */
using Magic;
using System;
using System.Collections.Generic;
using UnityEngine;


public class ShopItemListData : GameData
{
    public enum ShopListType
    {
        Classic, Random
    }

    public ShopListType type;

    //Classic
    public List<BuyableItem> classicItemList;

    //Random
    public RandomList randomItemList;

    public List<BuyableItem> GetShopList(int listSize, System.Random currentRandom)
    {
        if (type == ShopListType.Classic)
        {
            return GetClassicList(listSize);
        }
        return null;
    }

    protected List<BuyableItem> GetClassicList(int listSize)
    {
        // The result always has exactly listSize entries. Items a and b with listSize 4 give [a,
        // b, null, null], and items past listSize are left out.
        List<BuyableItem> listToReturn = new List<BuyableItem>(listSize);
        for (int i = 0; i < listSize; i++)
        {
            if (i < classicItemList.Count)
            {
                listToReturn.Add(classicItemList[i]);
            }
            else
            {

                listToReturn.Add(null);
            }
        }
        return listToReturn;
    }
}
