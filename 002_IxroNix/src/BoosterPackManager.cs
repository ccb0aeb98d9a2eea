/*
 * Opens booster packs and sells or reports cards through PlayFab for the opener screen.
 * OpenBooster stores the pack, the request and both callbacks in fields, so only one unlock can be
 * pending at a time. The unlock result lowers the pack's count, waits for the three card managers
 * and turns the granted items into Card objects for the success callback. Keeping and selling send
 * instance IDs and playfabIDs to cloud script functions, and kept cards are routed into the card
 * manager that matches their type.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;

public class BoosterPackManager : PlayFabEntityDataManager<BoosterPackManager, BoosterPack>
{
	private System.Action<List<Card>> onOpenedContainer;
	private System.Action onOpenFailed;
	private UnlockContainerInstanceRequest unlockBoosterRequest;
	private BoosterPack pendingBoosterPackToUnlock;
	/// <summary>
	/// Automatic retries left; OpenBooster resets it to 3, so one pack gets up to four requests
	/// before the retry prompt appears.
	/// </summary>
	private int playFabAttempts = 3;

	protected override string assetPath
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// Also sent as the catalog version of each unlock request.
	/// </summary>
	protected override string playfabCatalog
	{
		get { return "Main"; }
	}

	public void OpenBooster(BoosterPack booster, System.Action<List<Card>> onOpened, System.Action onFailed = null)
	{
		onOpenedContainer = onOpened;
		onOpenFailed = onFailed;
		unlockBoosterRequest = new UnlockContainerInstanceRequest();
		unlockBoosterRequest.ContainerItemInstanceId = booster.instanceID;
		unlockBoosterRequest.CatalogVersion = playfabCatalog;
		pendingBoosterPackToUnlock = booster;
		playFabAttempts = 3;
		PlayFabClientAPI.UnlockContainerInstance(unlockBoosterRequest, ProcessUnlockContainer, OnUnlockError);
	}

	void OnUnlockError(PlayFabError error)
	{
		// Only internal server errors are retried, with a 0.5 second pause between tries; after
		// that a prompt offers a manual retry, and other errors are logged and reported to the
		// caller's failure callback.
		if (error.Error == PlayFabErrorCode.InternalServerError)
		{
			if (playFabAttempts > 0)
			{
				playFabAttempts--;
				// Resends the request stored by OpenBooster, so the retry targets the same pack
				// instance.
				StartCoroutine(TryUnlockAgain(() => PlayFabClientAPI.UnlockContainerInstance(unlockBoosterRequest, ProcessUnlockContainer, OnUnlockError)));
				return;
			}
			// The prompt's retry does not reset playFabAttempts, so any later internal server
			// error comes straight back to this prompt; onOpenFailed is not called on this path.
			SimpleSingletonBehaviour<UIPrompt>.Instance.ShowGeneric("Connection Error", "There was a issue when opening your boosterpack, please try again", 
				() => PlayFabClientAPI.UnlockContainerInstance(unlockBoosterRequest, ProcessUnlockContainer, OnUnlockError));
		}
		else if (onOpenFailed != null)
			onOpenFailed();
		// Runs for the prompt and for other errors, but not for automatic retries, which return
		// above.
		Debug.LogError("Something awful happened when trying to open booster pack:| :| " + error.HttpCode + " status: " + error.ErrorMessage);
	}

	IEnumerator TryUnlockAgain(System.Action tryUnlock)
	{
		yield return new WaitForSeconds(0.5f);
		if (tryUnlock != null)
			tryUnlock();
	}

	void ProcessUnlockContainer(UnlockContainerItemResult result)
	{
		// pending is cleared below, so a result that arrives with no pack pending is only logged.
		if (pendingBoosterPackToUnlock == null)
		{
			Debug.LogError("active boosterpack is null but we still get UnlockContainerItemResult");
			return;
		}
		SingletonBehaviour<AchievementsManager>.Instance.ReportProgressIncrement(AchievementDefinitions.Groups.booster, 1);
		var items = result.GrantedItems;
		// A stack of 3 drops to 2 and keeps its instance ID, so the opener's loop opens it again;
		// the last copy clears the ID, ownership and count, which lets the loop move on.
		if (pendingBoosterPackToUnlock.count > 1)
			pendingBoosterPackToUnlock.count--;
		else
		{
			pendingBoosterPackToUnlock.instanceID = string.Empty;
			pendingBoosterPackToUnlock.owned = false;
			pendingBoosterPackToUnlock.count = 0;
		}

		pendingBoosterPackToUnlock = null;

		// The card list is built only after all three card managers stop waiting on PlayFab,
		// because CreateCardList looks up catalog cards in them.
		StartCoroutine(WaitForCardManagers(() =>
		{
			if (onOpenedContainer != null)
				onOpenedContainer(CreateCardList(items));
		}));
	}

	System.Collections.IEnumerator WaitForCardManagers(System.Action finishedWaiting)
	{
		while (SingletonBehaviour<CardsActionManager>.Instance.WaitingForPlayfab())
			yield return 1;

		while (SingletonBehaviour<CardsConsumablesManager>.Instance.WaitingForPlayfab())
			yield return 1;

		while (SingletonBehaviour<CardsCollectibleManager>.Instance.WaitingForPlayfab())
			yield return 1;

		finishedWaiting();
	}

	public static void InsertItemIntoManagers(Card item)
	{
		// Types other than the three card classes are ignored.
		if (item.getType == "CardAction")
		{
			SingletonBehaviour<CardsActionManager>.Instance.InsertItem(item.itemInstance);
		}
		else if (item.getType == "CardConsumable")
		{
			SingletonBehaviour<CardsConsumablesManager>.Instance.InsertItem(item.itemInstance);
		}
		else if (item.getType == "CardCollectible")
		{
			SingletonBehaviour<CardsCollectibleManager>.Instance.InsertItem(item.itemInstance);
		}
	}

	public void ReportCardStatistic(List<Card> selected)
	{
		// Parallel arrays: index i holds the instance ID and the playfabID of the same card.
		string[] instances = new string[selected.Count];
		string[] playfabIDs = new string[selected.Count];

		for (int i = 0; i < selected.Count; i++)
		{
			instances[i] = selected[i].itemInstance.ItemInstanceId;
			playfabIDs[i] = selected[i].playfabID;
		}

		var request = new ExecuteCloudScriptRequest() { FunctionName = "reportKeepItems", FunctionParameter = new { instances = instances, playfabIDs = playfabIDs }, GeneratePlayStreamEvent = true };
		// The result is ignored and an error is only logged, so keeping never waits on this report
		// or undoes anything.
		PlayFabClientAPI.ExecuteCloudScript(request, result => {

		}, error => {
			Debug.LogError("Something awful happened when trying to open booster pack:| :| " + error.HttpCode + " status: " + error.ErrorMessage);
		});
	}

	public static void UpdateManagers()
	{
		// Called once after a batch of InsertItemIntoManagers calls.
		SingletonBehaviour<CardsActionManager>.Instance.BoosterInsertedCards();
		SingletonBehaviour<CardsCollectibleManager>.Instance.BoosterInsertedCards();
		SingletonBehaviour<CardsConsumablesManager>.Instance.BoosterInsertedCards();
	}

	List<Card> CreateCardList(List<ItemInstance> items)
	{
		List<Card> list = new List<Card>();
		for (int i = 0; i < items.Count; i++)
		{
			Card catalogCard = null;
			if (items[i].ItemClass == "CardConsumable")
			{
				catalogCard = SingletonBehaviour<CardsConsumablesManager>.Instance.GetItemOfPlayfabID(items[i].ItemId);
			}
			else if (items[i].ItemClass == "CardAction")
			{
				catalogCard = SingletonBehaviour<CardsActionManager>.Instance.GetItemOfPlayfabID(items[i].ItemId);
			}
			else if (items[i].ItemClass == "CardCollectible")
			{
				catalogCard = SingletonBehaviour<CardsCollectibleManager>.Instance.GetItemOfPlayfabID(items[i].ItemId);
			}

			// An item whose catalog card is not found in its manager is logged and left out of the
			// list.
			if (catalogCard == null)
			{
				Debug.LogError("CatalogCard == null, itemsclass: " + items[i].ItemClass + " itemID " + items[i].ItemId);
				continue;
			}
			// Only uses above the catalog card's count become cards. RemainingUses 5 with count 2
			// leaves 3, which gives three cards of count 1 sharing the same item instance.
			items[i].RemainingUses -= catalogCard.count;

			// A null RemainingUses stays null after the subtraction and fails the > 0 test, so
			// such an item yields no cards.
			while (items[i].RemainingUses > 0)
			{
				if (items[i].ItemClass == "CardAction")
				{
					list.Add(new CardAction());
				}
				else if (items[i].ItemClass == "CardConsumable")
				{
					list.Add(new CardConsumable());
				}
				else if (items[i].ItemClass == "CardCollectible")
				{
					list.Add(new CardCollectible());
				}
				list[list.Count - 1].itemInstance = items[i];
				list[list.Count - 1].SetCatalogItem(catalogCard.catalogItem);
				list[list.Count - 1].Populate(catalogCard.GetSource());
				list[list.Count - 1].instanceID = items[i].ItemInstanceId;
				list[list.Count - 1].owned = true;
				list[list.Count - 1].count = 1;
				if (items[i].RemainingUses != null)
					items[i].RemainingUses--;
			}
			items[i].RemainingUses = 1;
		}
		return list;
	}

	public void SellBackItems(List<Card> selected, System.Action onSuccess, System.Action onFailed = null)
	{
		// Same parallel arrays as ReportCardStatistic.
		string[] instances = new string[selected.Count];
		string[] playfabIDs = new string[selected.Count];

		for (int i = 0; i < selected.Count; i++)
		{
			instances[i] = selected[i].itemInstance.ItemInstanceId;
			playfabIDs[i] = selected[i].playfabID;
		}

		var request = new ExecuteCloudScriptRequest()
		{
			FunctionName = "sellBackItems",
			FunctionParameter = new { instances = instances, playfabIDs = playfabIDs },
			GeneratePlayStreamEvent = true
		};

		PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult result) =>
		{
			JSONObject pm = new JSONObject(PlayFab.SimpleJson.SerializeObject(result.FunctionResult));
			// Currency is delivered and onSuccess called only when the result has a PM field;
			// without it, as after a failed request, onFailed is called.
			if (pm.HasField("PM"))
			{
				Dictionary<string, int> dict = new Dictionary<string, int>();
				// The PM value is truncated to int and delivered as a single currency entry.
				dict.Add("PM", (int)pm["PM"].numericValue);
				SingletonBehaviour<WalletManager>.Instance.DeliverVirtualCurrency(dict);
				onSuccess();
			}
			else if (onFailed != null)
				onFailed();
		}, (PlayFabError error) => {
			// Transport or API errors are logged and also end in onFailed.
			Debug.LogError(error.HttpCode + " status " + error.HttpStatus);
			if (onFailed != null)
				onFailed();
		});
	}

}
