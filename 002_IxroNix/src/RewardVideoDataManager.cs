/*
 * Loads reward videos from the RewardVideoData asset and the Main PlayFab catalog through the
 * generic entity manager, then flags the videos the user owns.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

public class RewardVideoDataManager : PlayFabEntityDataManager<RewardVideoDataManager, RewardVideo>
{


    protected override string assetPath
    {
        get { return "RewardVideoData"; }
    }

    protected override string playfabCatalog
    {
        get { return "Main"; }
    }

    protected override void Init()
    {
        base.Init();
        // Discarded read of AudioManager's Instance, so that singleton is accessed during this
        // manager's Init.
        _ = SingletonBehaviour<AudioManager>.Instance;
    }

    protected override void PostPlayFabLoad()
    {
        base.PostPlayFabLoad();
    // After the base load, compares each inventory ItemId with every video's playfabID and marks
    // matches as owned. Entries are only set to true here, never back to false.
    StartCoroutine(SingletonBehaviour<PlayFabDataManager>.Instance.EnsureUserInventory((List<ItemInstance> items)=>
    {
        for (int i = 0; i < items.Count; i++)
        {
            for (int j = 0;j < Collection.Count;j++)
            {
                if (items[i].ItemId == Collection[j].playfabID)
                {
                        Collection[j].owned = true;
                }
            }
        }
    }));

    }
}
