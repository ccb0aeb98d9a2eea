/*
 * Manages store item data from the PlayFab catalog named "Main", with an empty asset path.
 */
using UnityEngine;

class StoreItemDataManager : PlayFabEntityDataManager<StoreItemDataManager, StoreItemData>
{
    protected override string assetPath
    {
        get { return string.Empty; }
    }

    protected override string playfabCatalog
    {
        get { return "Main"; }
    }
}
