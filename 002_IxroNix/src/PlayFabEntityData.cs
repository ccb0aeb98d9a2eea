/*
 * Holds one entity's PlayFab data: SetCatalogItem copies the catalog item's id and description and
 * takes the price from its "PM" virtual currency.
 */
using System;

using UnityEngine;

using PlayFab.ClientModels;

using IxroNix;


public class PlayFabEntityData : EntityData
{
    public CatalogItem catalogItem;

    public bool owned;
    public bool unlocked;
    public string playfabID;
    public string instanceID;
    public string description;
    public int count;
    public int prizemoneyPrice;

    public virtual void SetCatalogItem(CatalogItem item)
    {
        catalogItem = item;
        playfabID = item.ItemId;
        // Random placeholder in 100..19999 (the int overload excludes the upper bound), kept only
        // when the catalog lists no "PM" price.
        prizemoneyPrice = UnityEngine.Random.Range(100, 20000);
        description = item.Description;
        if (item.VirtualCurrencyPrices.ContainsKey("PM"))
        {
            prizemoneyPrice = (int)item.VirtualCurrencyPrices["PM"];
        }
    }
}
