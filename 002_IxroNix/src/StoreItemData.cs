/// <summary>
/// PlayFab entity data for store items, adding nothing to its base.
/// </summary>
class StoreItemData : PlayFabEntityData
{
	
}
