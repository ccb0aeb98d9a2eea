/*
 * Manages the CardSet entries from the "Main" PlayFab catalog and grants a set's reward.
 * CheckCardSetReward starts a coroutine that first waits for any inventory fetch in progress. If
 * the reward is already owned, it reports success. If every card in the set is owned, it calls the
 * "requestCardSetReward" cloud script with the set's ID, refreshes the inventory and waits for it.
 * If neither holds, it reports failure. Both callbacks are called without null checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class CardSetManager : PlayFabEntityDataManager<CardSetManager, CardSet>
{
    protected override string playfabCatalog
    {
        get
        {
            return "Main";
        }
    }

    public void CheckCardSetReward(CardSet cardSet, System.Action OnGotCardSet, System.Action OnFailure)
    {
        StartCoroutine(CheckCardSetRewardProcess(cardSet, OnGotCardSet, OnFailure));
    }

    IEnumerator CheckCardSetRewardProcess(CardSet cardSet, System.Action OnGotCardSet, System.Action OnFailure)
    {
        // Yielding a value other than null waits one frame before checking again.
        while (SingletonBehaviour<CardsCollectibleManager>.Instance.IsGettingInventory)
        {
            yield return 1;
        }

        if(cardSet.GotReward())
        {
            OnGotCardSet();
            yield break;
        }

        List<CardCollectible> cards = cardSet.GetCards();
        // Stays false when the set has no cards, so an empty set never requests a reward.
        bool gotAllCards = false;

        for(int i = 0; i < cards.Count; i ++)
        {
            gotAllCards = true;
            if(cards[i].count <= 0)
            {
                gotAllCards = false;


                break;
            }
        }
        if(gotAllCards)
        {
            bool waitingForResult = true;
            bool waitingForCollectibleManager = false;
            PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
            request.FunctionName = "requestCardSetReward";
            request.FunctionParameter = new {id = cardSet.playfabID};
            request.GeneratePlayStreamEvent = true;

            //request the reward
            PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, OnCardSetReward =>{

                //force an update of the inventory
                SingletonBehaviour<CardsCollectibleManager>.Instance.UpdateInventory();
                // Marks that the inventory refresh has started, so the loop below waits for it.
                waitingForCollectibleManager = true;
                waitingForResult = false;
            }, OnError =>{
                waitingForResult = false;
                // Clearing the success callback makes sure success is not reported after an error.
                OnGotCardSet = null;
                OnFailure();
                Debug.LogError("Something awful happened when trying to request cardset reward " + OnError.HttpCode + " status: " + OnError.ErrorMessage);
            });

            while (waitingForResult)
            {
                yield return 1;
            }

            // Waits for the inventory only after a successful request, so ownership is current
            // when OnGotCardSet runs.
            while (waitingForCollectibleManager && SingletonBehaviour<CardsCollectibleManager>.Instance.IsGettingInventory)
            {
                yield return 1;
            }

            if (OnGotCardSet == null)
            {
                OnFailure();
                yield break;
            }
            else
            {
                OnGotCardSet();
            }
            yield break;
        }
        else
        {
            OnFailure();
            yield break;
        }
    }
}
