/*
 * After login, loads the player's PlayFab inventory and keeps its "PM" virtual currency as prize
 * money. Handlers registered through OnPrizeMoneyChanged get the current amount when they are
 * added. They are called again whenever currency is delivered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab;
using System;

class WalletManager : SingletonBehaviour<WalletManager>
{
	bool loadingData;

	/// <summary>
	/// Static, so all instances share one handler list.
	/// </summary>
	static System.Action<int> onPrizeMoneyChanged;
	int PrizeMoney;

	public System.Action<int> OnPrizeMoneyChanged
	{
		get
		{
			return onPrizeMoneyChanged;
		}
		set
		{
		
			// Assigning null clears all handlers; a newly added
			// handler receives the current prize money at once.
			if (value == null)
			{
				onPrizeMoneyChanged = null;
				return;
			}
			System.Delegate[] delegates = value.GetInvocationList();
			// The newest handler is last in the invocation list, so only that handler gets the
			// current amount. Removals store the new list without calling anything.
			if (onPrizeMoneyChanged == null || delegates.Length > onPrizeMoneyChanged.GetInvocationList().Length)
			{
				delegates[delegates.Length-1].DynamicInvoke(new object[] { PrizeMoney });					
			}
			onPrizeMoneyChanged = value;
		}
	}

	public int UserPrizeMoney
	{ get { return PrizeMoney; } }

	protected override void Init ()
	{
		base.Init ();
		TryLoadDataFromPlayfab ();
	}

	public void TryLoadDataFromPlayfab()
	{
		if (!loadingData) {
			StartCoroutine (LoadDataFromPlayFab ());
		}
	}

	IEnumerator LoadDataFromPlayFab()
	{
		// The flag blocks a second load while this one waits for login. It is cleared as soon as
		// the inventory request is sent, before the response arrives.
		loadingData = true;

		bool waitingForPlayfab=true;
		PlayFabManager.Instance.EnsureLogin(delegate {
				waitingForPlayfab = false;
		}, null);

		while (waitingForPlayfab) {
			yield return 1;
		}

		GetUserInventoryRequest inventoryRequest = new GetUserInventoryRequest();
		PlayFabClientAPI.GetUserInventory(
			inventoryRequest, 
			delegate(GetUserInventoryResult inventoryResult) {				
				DeliverVirtualCurrency(inventoryResult.VirtualCurrency);
			}, 
			delegate (PlayFabError error)
			{
				HandleError(error);
			}
		);
		loadingData = false;
	}

	/// <summary>
	/// The given amounts apply at once. A reload is also requested, and its response replaces them
	/// if one arrives.
	/// </summary>
	public void FakeDeliverCurrency(Dictionary<string, int> virtualCurrencies)
	{
		TryLoadDataFromPlayfab ();
		DeliverVirtualCurrency (virtualCurrencies);
	}

	public void DeliverVirtualCurrency(Dictionary<string, int> virtualCurrencies)
	{
		// Dictionaries without a "PM" key change nothing.
		if (virtualCurrencies.ContainsKey("PM") == true)
		{
			PrizeMoney = virtualCurrencies["PM"];
			if (onPrizeMoneyChanged != null)
			{
				onPrizeMoneyChanged(PrizeMoney);
				// The achievement is checked only when handlers exist, the amount exceeds
				// 1,000,000 and achievement data has been fetched.
				if (PrizeMoney > 1000000 && AchievementsManager.Instance.HasFetchedData)
                {
                    AchievementsManager.Instance.ReportProgressAtomic(AchievementDefinitions.prizemoney_1000000);
                }
			}
		}		
	}

	public void HandleError (PlayFabError error, ErrorCallback extraCallback = null)
	{
		Debug.LogError("[WalletManager Error] ("+error.Error+") "+error.ErrorMessage);
		// The optional callback runs after the error is logged.
		if (extraCallback != null) {
			extraCallback (error);
		}
	}
}
