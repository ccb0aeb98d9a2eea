/*
 * Athlete record built from PlayFab data. Catalog item class "RiderStats" marks a rider and any
 * other class a bull. Ownership depends on the count of the card named by UnlockCard.
 */
using UnityEngine;

public class AthleteEntityData : PlayFabEntityData
{
    public enum AthleteType
    {
        bull = 0, rider
    }
    public string unlockCard;

    public AthleteType athleteType;

    public AthleteEntityData() :base()
    {
    }

    /// <summary>
    /// Once owned is true it is returned unchanged. Otherwise the result is stored in owned and is
    /// true only if unlockCard is set, the card is found and its count is above 0.
    /// </summary>
    public bool isAthleteOwned ()
    {
        CardCollectible cc = SingletonBehaviour<CardsCollectibleManager>.Instance.GetItemOfPlayfabID(unlockCard);
        if (owned)
        {
            return owned;
        }
        return owned = string.IsNullOrEmpty(unlockCard) || cc == null ? false : SingletonBehaviour<CardsCollectibleManager>.Instance.GetItemOfPlayfabID(unlockCard).count > 0;
    }

    public override void SetCatalogItem(PlayFab.ClientModels.CatalogItem item)
    {
        base.SetCatalogItem(item);
        if (item.ItemClass == "RiderStats")
        {
            athleteType = AthleteType.rider;
        }
        else
        {
            athleteType = AthleteType.bull;
        }
    }

    /// <summary>
    /// UnlockCard is optional, and when it is missing the current unlockCard value is kept.
    /// </summary>
    public override void Populate(JSONObject source)
    {
        base.Populate(source);

        if (source.HasField("UnlockCard"))
        {
            unlockCard = source["UnlockCard"].stringValue;
        }
    }
}
