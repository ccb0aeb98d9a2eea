/*
 * Generic base for card managers that fixes the catalog to "Main" and filters the collection down
 * to cards with a positive count.
 */
using PlayFab;
using System.Collections.Generic;
using IxroNix;
using UnityEngine;


public class CardsManager<T, K> : PlayFabEntityDataManager<T, K> where T : CardsManager<T, K> where K : PlayFabEntityData, new() {
	
	protected override string playfabCatalog
	{
		get
		{
			return "Main";
		}
	}

	public override List<K> GetOwnedEntities() {
		if (ownedEntities == null)
		{
			ownedEntities = new List<K>();
		}
		// The same list is cleared and refilled on each call, so a list returned earlier changes
		// too.
		ownedEntities.Clear();
		for (int i = 0; i < collection.Count; i++)
		{
			if (collection[i].count > 0)
			{
				ownedEntities.Add(collection[i]);
			}
		}
		return ownedEntities;
	}

	public void BoosterInsertedCards() {
		base.NotifyUpdatedCollection();
	}

}
