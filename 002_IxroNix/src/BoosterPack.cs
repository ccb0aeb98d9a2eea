/*
 * Booster pack record; populating it is left to PlayFabEntityData.
 */
using UnityEngine;

public class BoosterPack : PlayFabEntityData
{
	public override void Populate(JSONObject source)
	{
		base.Populate(source);
	}
}
