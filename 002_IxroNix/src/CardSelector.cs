/*
 * Lays out a horizontal list of card tiles under arrayAnchor and tracks which ones the player has
 * selected. The tiles live in three pools, for action, collectible and consumable cards.
 * SetCardSelection adds cards to cardCollection and then rebuilds everything. UpdateCardElements
 * sorts the cards by type, and SetupArrayType grows or shrinks each pool by creating prefabs or
 * destroying extras. Each tile's click callbacks point back to OnCardClicked and
 * OnCardClickedToggled, which toggle the tile, update selectedCardElements, play sounds and raise
 * onToggledSelectionChanged. Setup runs in Awake and must come before any SetCardSelection; call
 * Clear to replace the content, because cards add up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class CardSelector : MonoBehaviour
{
    /// <summary>
    /// Parent for every newly created tile; siblings under it are reordered by type.
    /// </summary>
    public Transform arrayAnchor;

    public bool showPrice = false;

    /// <summary>
    /// Holds every live tile; after each rebuild the order is collectible, then action, then
    /// consumable.
    /// </summary>
    public List<CardElementUI> cardElements;
    /// <summary>
    /// Every card passed in since the last Clear; each SetCardSelection call appends to it.
    /// </summary>
    private List<Card> cardCollection;

    public GameObject actionElementPrefab;
    public GameObject collectibleElementPrefab;
    public GameObject consumableElementPrefab;

    List<CardElementUI> actionElements;
    List<CardElementUI> collectibleElements;
    List<CardElementUI> consumableElements;

    List<Card> actionCards;
    List<Card> collectibleCards;
    List<Card> consumableCards;

    public System.Action onToggledSelectionChanged;

    private List<CardElementUI> selectedCardElements;

    /// <summary>
    /// Subclasses can return false to keep tracking selection without the lift and outline
    /// animation.
    /// </summary>
    protected virtual bool useToggle
    {
        get { return true; }
    }

    /// <summary>
    /// Blocks only new selections; OnCardClickedToggled does not check it, so deselecting still
    /// works.
    /// </summary>
    bool selectable = true;

    public bool Selectable
    {
        get { return selectable; }
        set { selectable = value; }
    }

    // Use this for initialization
    void Awake()
    {
        Setup();
    }

    protected void Setup()
    {
        if (cardElements == null)
        {
            cardElements = new List<CardElementUI>();
        }

        cardCollection = new List<Card>();
        actionCards = new List<Card>();
        collectibleCards = new List<Card>();
        consumableCards = new List<Card>();

        actionElements = new List<CardElementUI>();
        collectibleElements = new List<CardElementUI>();
        consumableElements = new List<CardElementUI>();

        CardElementUI currElement;
        for(int i = 0; i < cardElements.Count; i++)
        {
            currElement = cardElements[i];

            // A tile whose getType matches none of the three strings joins no pool and is dropped,
            // though not destroyed, from cardElements at the next rebuild.
            if (currElement.getType == ("CardAction"))
            {
                actionElements.Add(currElement);
            }

            if (currElement.getType == ("CardCollectible"))
            {
                collectibleElements.Add(currElement);
            }

            if (currElement.getType == ("CardConsumable"))
            {
                consumableElements.Add(currElement);
            }
        }

        selectedCardElements = new List<CardElementUI>();
    }

    public void ResetScrollRect()
    {
        // Needs a ScrollRect on the same object; a value of 0 scrolls back to the left edge.
        ScrollRect scroll = GetComponent<ScrollRect>();

        scroll.horizontalNormalizedPosition = 0;
    }

    /// <summary>
    /// Tiles that are not interactable ignore clicks in OnElementClick.
    /// </summary>
    public void SetCardsInteractable(bool interactable)
    {
        for (int i = 0; i < cardElements.Count; i++)
        {
            cardElements[i].interactable = interactable;
        }
    }

    /// <summary>
    /// List&lt;T&gt; is not covariant, so each concrete card list type needs its own overload; all
    /// four append and then rebuild.
    /// </summary>
    public void SetCardSelection(List<CardAction> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cardCollection.Add(cards[i]);
        }

        UpdateCardElements();
    }

    public void SetCardSelection(List<CardConsumable> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cardCollection.Add(cards[i]);
        }

        UpdateCardElements();
    }

    public void SetCardSelection(List<CardCollectible> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cardCollection.Add(cards[i]);
        }

        UpdateCardElements();
    }

    public void SetCardSelection(List<Card> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cardCollection.Add(cards[i]);
        }

        UpdateCardElements();
    }


    /// <summary>
    /// Rebuilds the selection from each tile's isToggled flag and walks from the end, so RemoveAt
    /// does not shift indices still to be visited.
    /// </summary>
    private void UpdateSelectedElements()
    {
        if (selectedCardElements == null)
        {
            selectedCardElements = new List<CardElementUI>();
        }

        selectedCardElements.Clear();

        for (int i = cardElements.Count - 1; i > 0; i--)
        {
            if (cardElements[i] == null)
            {
                cardElements.RemoveAt(i);
            }
            else if (cardElements[i].isToggled)
            {
                selectedCardElements.Add(cardElements[i]);
            }
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers see later selection changes.
    /// </summary>
    public List<CardElementUI> GetAllSelectedElements()
    {
        return selectedCardElements;
    }

    /// <summary>
    /// Destroyed Unity objects compare equal to null, so those entries are removed before the live
    /// list is returned.
    /// </summary>
    public List<CardElementUI> GetAllElements()
    {
        for(int i = cardElements.Count - 1; i >= 0; i--)
        {
            if(cardElements[i] == null)
            {
                cardElements.RemoveAt(i);
            }
        }
        return cardElements;
    }

    /// <summary>
    /// Empties every card list and pool and destroys the tile objects. Unity's Destroy finishes at
    /// the end of the frame, but the lists are cleared at once, so the next SetCardSelection
    /// creates new tiles.
    /// </summary>
    public void Clear()
    {
        if (cardCollection != null)
        {
            cardCollection.Clear();
        }
        if (actionCards != null)
        {
            actionCards.Clear();
        }
        if (collectibleCards != null)
        {
            collectibleCards.Clear();
        }

        if (consumableCards != null)
        {
            consumableCards.Clear();
        }

        if (actionElements != null)
        {
            actionElements.Clear();
        }

        if (collectibleElements != null)
        {
            collectibleElements.Clear();
        }

        if (consumableElements != null)
        {
            consumableElements.Clear();
        }

        if (selectedCardElements != null)
        {
            selectedCardElements.Clear();
        }

        if (cardElements != null)
        {
            for(int i = cardElements.Count - 1; i >= 0; i--)
            {
                if (cardElements[i] != null)
                {
                    Destroy(cardElements[i].gameObject);
                }
            }

            cardElements.Clear();
        }

        UpdateSelectedElements();
    }

    /// <summary>
    /// Splits cardCollection by type, resizes each pool to match, rebuilds cardElements, binds each
    /// tile to its card, and finally reorders siblings.
    /// </summary>
    void UpdateCardElements()
    {
        int currActions = 0;
        int currCollectibles = 0;
        int currConsumable = 0;

        actionCards.Clear();
        collectibleCards.Clear();
        consumableCards.Clear();

        for (int i = 0; i < cardCollection.Count; i++)
        {
            // A card whose type matches none of the three strings stays in cardCollection but gets
            // no tile.
            if(cardCollection[i].getType == "CardAction")
            {
                actionCards.Add(cardCollection[i]);
                currActions++;
            }

            if (cardCollection[i].getType == "CardCollectible")
            {
                collectibleCards.Add(cardCollection[i]);
                currCollectibles++;
            }

            if (cardCollection[i].getType == "CardConsumable")
            {
                consumableCards.Add(cardCollection[i]);
                currConsumable++;
            }
        }

        SetupArrayType(actionElements, currActions, actionElementPrefab);
        SetupArrayType(collectibleElements, currCollectibles, collectibleElementPrefab);
        SetupArrayType(consumableElements, currConsumable, consumableElementPrefab);

        // Rebuilt from the pools each time, in the same collectible, action, consumable order as
        // the sibling order set below.
        cardElements.Clear();

        cardElements.AddRange(collectibleElements);
        cardElements.AddRange(actionElements);
        cardElements.AddRange(consumableElements);

        // After SetupArrayType each pool's size equals its card count, so index i is valid in the
        // pool.
        for (int i = 0; i < actionCards.Count; i++)
        {
            // Assigning with = replaces the delegate, so a rebuild never stacks duplicate
            // handlers.
            actionElements[i].OnCardClick = OnCardClicked;
            actionElements[i].OnToggledClick = OnCardClickedToggled;

            actionElements[i].SetCardData(actionCards[i], showPrice);
        }

        for (int i = 0; i < collectibleCards.Count; i++)
        {
            collectibleElements[i].OnCardClick = OnCardClicked;
            collectibleElements[i].OnToggledClick = OnCardClickedToggled;

            collectibleElements[i].SetCardData(collectibleCards[i], showPrice);
        }

        for (int i = 0; i < consumableCards.Count; i++)
        {
            consumableElements[i].OnCardClick = OnCardClicked;
            consumableElements[i].OnToggledClick = OnCardClickedToggled;

            consumableElements[i].SetCardData(consumableCards[i], showPrice);
        }

        // Moving actions to the front in reverse keeps their order, and collectibles then go in
        // front of them. For example, 2 collectibles and 1 action give C0, C1, A0, then the
        // consumables.
        for (int i = actionElements.Count - 1; i >= 0; i--)
        {
            actionElements[i].transform.SetAsFirstSibling();
        }

        for (int i = collectibleElements.Count - 1; i >= 0; i--)
        {
            collectibleElements[i].transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Grows from the end by creating the prefab, or shrinks from the end by destroying tiles. The
    /// prefab needs CardElementUI on its root, or null is added to the pool.
    /// </summary>
    void SetupArrayType(List<CardElementUI> target, int count, GameObject prefab)
    {
        if(target.Count < count)
        {
            //add more instance until we have the right amount
            while(target.Count < count)
            {
                GameObject go = Instantiate(prefab);
                // Passing false keeps the prefab's local layout instead of its world position.
                go.transform.SetParent(arrayAnchor, false);
                target.Add(go.GetComponent<CardElementUI>());
            }
        }
        else if(target.Count > count)
        {
            //remove more instance until we have the right amount
            while (target.Count > count)
            {
                Destroy(target[target.Count - 1].gameObject);
                target.RemoveAt(target.Count - 1);
            }
        }
    }



    /// <summary>
    /// Tiles call this only when they are not toggled. The tile is added to selectedCardElements
    /// whether or not useToggle is set.
    /// </summary>
    protected virtual void OnCardClicked(CardElementUI element)
    {
        if (!selectable)
        {
            return;
        }

        if (useToggle)
        {
            element.ToggleOn();
        }

        selectedCardElements.Add(element);

        // The card-flip sound plays on every selection, and a sound for the specific type follows.
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.CardFlip, false);

        if(element is CollectibleCardElementUI)
        {
            // Collectible styles other than basicbull and basicrider play AudioManager.UI.NONE.
            AudioManager.UI sound = AudioManager.UI.NONE;
            if((element as CollectibleCardElementUI).CardCollectable.style == CardCollectible.CollectibleCardStyle.basicbull)
            {
                sound = AudioManager.UI.BullGrunt;
            }
            else if((element as CollectibleCardElementUI).CardCollectable.style == CardCollectible.CollectibleCardStyle.basicrider)
            {
                sound = AudioManager.UI.SelectRidersInventory;
            }

            SingletonBehaviour<AudioManager>.Instance.PlayPiece(sound, false);
        }
        else if(element is ActionCardElementUI)
        {
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.RewardItemClick, false);
        }
        else if(element is ConsumableCardElementUI)
        {
            if((element as ConsumableCardElementUI).cardConsumable.type == ConsumableType.ANTISPUR)
            {
                SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.PowerUpBullRageDown, false);
            }
            else if((element as ConsumableCardElementUI).cardConsumable.type == ConsumableType.SPUR)
            {
                SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.PowerUpBullRageUp, false);
            }
            else if((element as ConsumableCardElementUI).cardConsumable.type == ConsumableType.HEAL)
            {
                SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.PowerUpHeal, false);
            }
        }
        // Raised after the selection list is updated, so listeners can read
        // GetAllSelectedElements.
        if(onToggledSelectionChanged != null)
        {
            onToggledSelectionChanged();
        }
    }

    /// <summary>
    /// List.Remove takes out the first matching entry; if the tile is not in the list, the list is
    /// unchanged.
    /// </summary>
    protected virtual void OnCardClickedToggled(CardElementUI element)
    {
        if (useToggle)
        {
            element.ToggleOff();
        }
        selectedCardElements.Remove(element);
        if(onToggledSelectionChanged != null)
        {
            onToggledSelectionChanged();
        }
    }

    void SortCards()
    {
    }
}
