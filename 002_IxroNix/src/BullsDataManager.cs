/*
 * Gives access to the full bull catalog and to the bulls the player owns.
 */
using UnityEngine;
using System.Collections.Generic;

public class BullsDataManager : PlayFabEntityDataManager<BullsDataManager, BullStats> {
	protected override string playfabCatalog { get { return "Main"; } }

	public List<BullStats> GetBullStable () {
		return Collection;
	}

	public BullStats GetFirstAvailableBull () {
		for (int i = 0; i < Collection.Count; i++) {
			if (Collection [i].isAthleteOwned ())
				return Collection [i];
		}
		// Falls back to the first catalog bull when none is owned; an empty collection throws
		// here.
		return Collection [0];
	}

	/// <summary>
	/// Reuses one list, clearing and refilling it on each call, so a list returned earlier changes
	/// too.
	/// </summary>
	public override List<BullStats> GetOwnedEntities () {
		if (ownedEntities == null)
			ownedEntities = new List<BullStats> ();
		ownedEntities.Clear ();
		for (int i = 0; i < collection.Count; i++) {
			if (collection [i].isAthleteOwned ())
				ownedEntities.Add (collection [i]);
		}
		return ownedEntities;
	}
}
