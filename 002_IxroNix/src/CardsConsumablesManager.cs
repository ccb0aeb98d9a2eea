/*
 * Card manager for consumables that looks up the retry card by its catalog ID and totals owned
 * consumables, leaving WIN_BOULDER cards out of both counts.
 */
using UnityEngine;

using IxroNix;
using UnityEngine.Events;
using PlayFab.ClientModels;
using PlayFab;

public class CardsConsumablesManager : CardsManager<CardsConsumablesManager, CardConsumable> {

	public bool GotRetryCard() {
		var card = GetItemOfPlayfabID("card_consumable_retry");
		return card != null && card.count > 0;
	}

	public CardConsumable GetRetryCardIfOwned() {
		var card = GetItemOfPlayfabID("card_consumable_retry");
		if (card != null && card.count > 0) {
			return card;
		}
		return null;
	}

	public void ConsumeRetryCard(UnityAction onSuccess = null, UnityAction onError = null) {
		var card = GetItemOfPlayfabID("card_consumable_retry");

		// Exactly one use is consumed through ConsumeItem; with no card or no uses left, onError
		// is invoked immediately instead.
		if (card != null && card.count > 0) {
			ConsumeItem(card, 1, onSuccess, onError);
		}
		else {
			Debug.LogError("Tried to consume retry card but user has no uses left");
			if (onError != null) {
				onError.Invoke();
			}
		}
	}

	public int GetNumConsumables() {
		var count = 0;
		for (var i = 0; i < collection.Count; i++) {
			if (collection[i].type != ConsumableType.WIN_BOULDER) {
				if (collection[i].count > 0) {
					count += collection[i].count;
				}
			}
		}
		return count;
	}
	public int GetNumConsumablesUnequipped() {
		var count = 0;
		for (var i = 0; i < collection.Count; i++) {
			if (collection[i].type != ConsumableType.WIN_BOULDER) {
				// The card's whole count is added once at least one copy is unequipped, e.g. count
				// 3 with 1 equipped adds 3, while count 2 with 2 equipped adds 0.
				if (collection[i].IsEquippable()) {
					count += collection[i].count;
				}
			}
		}
		return count;
	}
}
