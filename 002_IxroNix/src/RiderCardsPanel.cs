/*
 * Supplies the card collection panel with only the collectible cards whose style is basicrider,
 * copied in collection order into a new list on each call.
 */
using System.Collections.Generic;

class RiderCardsPanel : BaseCardCollectionPanel
{
    protected override List<Card> GetCards()
    {
        List<CardCollectible> cardList = CardsCollectibleManager.Instance.Collection;
        List<Card> filteredList = new List<Card>();

        for (int i = 0; i < cardList.Count; i++)
        {
            if (cardList[i].style == CardCollectible.CollectibleCardStyle.basicrider)
            {
                filteredList.Add(cardList[i]);
            }
        }

        return filteredList;
    }
}
