/*
 * Gives the base collection panel the consumable cards, copying the manager's collection into a
 * new list of the base Card type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

class ConsumableCardsPanel : BaseCardCollectionPanel 
{
	public GameObject collectorCardPrefab;

	protected override List<Card> GetCards ()
	{
		List<CardConsumable> cards = CardsConsumablesManager.Instance.Collection;
		List<Card> result = new List<Card>();

		for (int i = 0 ; i < cards.Count ; i++)
		{
			result.Add(cards[i]);
		}

		return result;
	}
}
