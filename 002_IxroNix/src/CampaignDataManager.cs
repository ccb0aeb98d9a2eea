/*
 * Holds back its own catalog setup until the bull manager no longer waits for PlayFab.
 */
using IxroNix;
using System.Collections;
using UnityEngine;

public class CampaignDataManager : PlayFabEntityDataManager<CampaignDataManager, CampaignStage> {

	protected override string playfabCatalog { get { return "Main"; } }
	protected override string assetPath { get { return "CampaignData"; } }

	protected override void Init () {
		// base.Init is not called here but after the wait.
		StartCoroutine (WaitForBullsDataManager ());
	}

	IEnumerator WaitForBullsDataManager () {
		// Polls once per frame until the bull manager is ready.
		while (SingletonBehaviour<BullsDataManager>.Instance.WaitingForPlayfab ())
			yield return 1;

		base.Init ();
	}
}
