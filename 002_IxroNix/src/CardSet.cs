/*
 * Describes one collectible card set from a PlayFab catalog item. SetCatalogItem reads the member
 * card IDs and "SetIdentifier" from the item's CustomData JSON, and takes the first bundled item
 * as the reward card's ID. The cards and the reward are looked up in CardsCollectibleManager's
 * collection, so SetCatalogItem must run first and the collection must be loaded.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
public class CardSet : PlayFabEntityData
{
    private List<string> cardPlayFabIDs;

    public string setIdentifier;

    private CardCollectible rewardCard;
    private List<CardCollectible> cardSet;

    private string rewardPlayFabID;

    /// <summary>
    /// Owning the reward means holding at least one copy; the result is false when there is no
    /// reward ID or no matching card.
    /// </summary>
    public bool GotReward()
    {
        CardCollectible rewardCard = GetRewardCard();
        if(rewardCard != null && rewardCard.count > 0)
        {
            return true;
        }
        return false;
    }

    public CardCollectible GetRewardCard()
    {
        // A found card is cached; if the lookup returns null, it is tried again on the next call.
        if(rewardCard == null && !string.IsNullOrEmpty(rewardPlayFabID))
        {
            rewardCard = SingletonBehaviour<CardsCollectibleManager>.Instance.GetItemOfPlayfabID(rewardPlayFabID);
        }
        return rewardCard;
    }

    public List<CardCollectible> GetCards()
    {
        if(cardSet == null)
        {
            // Built once and reused; later calls return the same list object.
            cardSet = GetCardsOrdered();
        }
        return cardSet;
    }

    public override void SetCatalogItem(CatalogItem item)
    {
        base.SetCatalogItem(item);

        cardPlayFabIDs = new List<string>();

        // CustomData is parsed as a JSON string; a missing "Cards" field leaves the set with no
        // card IDs.
        JSONObject json = new JSONObject(item.CustomData);
        if(json.HasField("Cards"))
        {
            List<JSONObject> cardJSONArray = json["Cards"].list;

            for(int i = 0; i < cardJSONArray.Count; i ++)
            {
                cardPlayFabIDs.Add(cardJSONArray[i].stringValue);
            }
        }

        if(json.HasField("SetIdentifier"))
        {
            setIdentifier = json["SetIdentifier"].stringValue;
        }
        CatalogItemBundleInfo info = item.Bundle;

        if(info != null)
        {
            if(info.BundledItems != null && info.BundledItems.Count > 0)
            {
                // Only the first bundled item is treated as the reward.
                rewardPlayFabID = info.BundledItems[0];
            }
        }
    }

    /// <summary>
    /// Builds a new list on every call. It collects the cards whose playfabID appears in the set,
    /// once per matching ID entry, then sorts them by setNumber ascending. For example, setNumbers
    /// 3,1,2 become 1,3,2 after i=0 and 1,2,3 after i=1.
    /// </summary>
    public List<CardCollectible> GetCardsOrdered()
    {
        List<CardCollectible> result = new List<CardCollectible>();

        List<CardCollectible> allCards = SingletonBehaviour<CardsCollectibleManager>.Instance.Collection;

        for(int i = 0; i < allCards.Count; i ++)
        {
            for(int j = 0; j < cardPlayFabIDs.Count; j++)
            {
                if(allCards[i].playfabID == cardPlayFabIDs[j])
                {
                    result.Add(allCards[i]);
                }
            }
        }

        //sort them based on their collection number
        for(int i = 0; i < result.Count; i ++)
        {
            for(int j = i; j < result.Count; j++)
            {
                if(result[i].setNumber > result[j].setNumber)
                {
                    CardCollectible temCard = result[j];
                    result[j] = result[i];
                    result[i] = temCard;
                }
            }
        }

        return result;
    }
}
