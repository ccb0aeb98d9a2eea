/*
 * Card collection panel that lists only collectible cards of the basic bull style.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

class BullCardsPanel : BaseCardCollectionPanel
{
    protected override List<Card> GetCards()
    {
        List<CardCollectible> tempAll = SingletonBehaviour<CardsCollectibleManager>.Instance.Collection;
		List<Card> filteredCards = new List<Card>();
		for (int i = 0; i < tempAll.Count; i++)
		{
            // Keeps the manager's order; cards of any other style are skipped.
            if (tempAll[i].style == CardCollectible.CollectibleCardStyle.basicbull)
				filteredCards.Add(tempAll[i]);
		}
		return filteredCards;
    }
}
