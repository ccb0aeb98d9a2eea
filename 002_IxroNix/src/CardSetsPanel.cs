/*
 * Lists every CardSet as a tile and opens a card viewer for the chosen one. When the panel tweens
 * in, it clones a template CardSetElement once per set, fills each tile and starts a reward check
 * whose success callback refreshes that tile. Choosing a tile fills the shared CardSelector with
 * the set's cards, which cannot be clicked, and shows the reward card. The back button or a click
 * on the background hides the selector again.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CardSetsPanel :  BasePanelUI {

    public CardSelector cardSelector;
    public GameObject cardSetSelector;
    public List<CardSetElement> elements;
    public CardSetElement elementBase;
    public CollectibleCardElementUI rewardCardElement;

    public void Awake()
    {
        // The first inspector entry serves as the template; it is hidden and taken out of the
        // list, so at least one entry must be assigned.
        elementBase = elements[0];
        elementBase.gameObject.SetActive(false);
        elements.Clear();
    }

    protected override void OnTweenInBegin()
    {
        base.OnTweenInBegin();

        cardSetSelector.SetActive(true);

        GenerateCardSets();
        cardSelector.gameObject.SetActive(false);

        // This runs on every tween-in, so each opening adds another registration of the same
        // handler, which only deactivates the selector.
        cardSelector.GetComponent<Button>().onClick.AddListener(OnBackgroundClick);

        rewardCardElement.showCopies = false;
    }

    /// <summary>
    /// Returns true when the back press was used to close an open card viewer.
    /// </summary>
    public bool UseBackButton()
    {
        if(cardSelector.gameObject.activeSelf)
        {
            cardSelector.gameObject.SetActive(false);
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton, false);
            return true;
        }
        return false;
    }

    void OnBackgroundClick()
    {
        cardSelector.gameObject.SetActive(false);
    }

    void GenerateCardSets()
    {
        List<CardSet> toPopulate =SingletonBehaviour<CardSetManager>.Instance.Collection;

        // Clones go under the template's parent; extras are removed from the end.
        while(elements.Count < toPopulate.Count)
        {
            GameObject newElement = Instantiate(elementBase.gameObject);
            newElement.transform.SetParent(elementBase.transform.parent, false);
            elements.Add(newElement.GetComponent<CardSetElement>());
        }

        while(elements.Count > toPopulate.Count)
        {
            Destroy(elements[elements.Count - 1].gameObject);
            elements.RemoveAt(elements.Count - 1);
        }

        for(int i = 0; i < toPopulate.Count && i < elements.Count; i ++)
        {
            //elements are assumed to be active, can be disabled if needed
            elements[i].gameObject.SetActive(true);

            //check if we should grasnt any rewards
            SingletonBehaviour<CardSetManager>.Instance.CheckCardSetReward(toPopulate[i], elements[i].Refresh, () =>{});

            elements[i].SetData(toPopulate[i]);
            elements[i].OnElementSelected = OnElementSelected;
        }
    }

    void OnElementSelected(CardSetElement element, CardSet cardSet)
    {
        if(cardSet == null)
        {
            return;
        }
        List<CardCollectible> cards = cardSet.GetCards();

        // Needed because SetCardSelection appends to what is already there.
        cardSelector.Clear();

        cardSelector.SetCardSelection(cards);

        cardSelector.gameObject.SetActive(true);
        cardSelector.ResetScrollRect();

        // Cards are only for viewing here, so clicks are disabled after the tiles are built.
        cardSelector.SetCardsInteractable(false);

        CardCollectible rewardCard = cardSet.GetRewardCard();

        // The set must have a resolvable reward card, because this line and SetCardData both use
        // it.
        Debug.Log("RewardCard : " + rewardCard.playfabID);

        rewardCardElement.SetCardData(rewardCard, false);
    }


}
