/*
 * Card browser with five tabs: card sets, riders, bulls, consumables and action cards. Each tab
 * button calls SwitchState, which turns on the matching sub-panel and restyles all the buttons.
 * When the panel tweens in, TweenInPanel shows a blocking loading overlay and starts inventory
 * updates on four managers. It waits until each manager reports it is done, then opens the card
 * sets tab and fades the overlay out. In the card sets tab, the back button goes to the sets panel
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class HomeCardPanel : BasePanelUI
{
    public CardSetsPanel cardSetsPanel;

    public BasePanelUI riderCardPanel;
    public BasePanelUI bullCardPanel;
    public BasePanelUI consumablesCardPanel;
    public BasePanelUI actionCardsPanel;

    public Sprite activeButtonSprite;
    public Sprite idleButtonSprite;

    public Button cardSetsButton;

    public Button ridersButton;
    public Button bullsButton;
    public Button consumablesButton;
    public Button actionButton;

    public CardSelector ownedCardsSelector;

    public CanvasGroup loadingOverlay;

    /// <summary>
    /// This flag keeps a second refresh coroutine from starting, and TweenInPanel polls it to know
    /// when the refresh is done.
    /// </summary>
    private bool refreshingCards;

    public enum CardPanelState
    {
        None,
        CardSets,
        RiderCards,
        BullCards,
        ConsumablesCards,
        ActionCards
    }

    public CardPanelState currentState;

    /// <summary>
    /// Awake starts the overlay invisible and not blocking input.
    /// </summary>
    void Awake()
    {
        loadingOverlay.alpha = 0;
        loadingOverlay.blocksRaycasts = false;
        loadingOverlay.interactable = false;

        cardSetsButton.onClick.AddListener(() => {
            SwitchState(CardPanelState.CardSets);
        });

        ridersButton.onClick.AddListener(() => {
            SwitchState(CardPanelState.RiderCards);
        });

        bullsButton.onClick.AddListener(() => {
            SwitchState(CardPanelState.BullCards);
        });
            
        consumablesButton.onClick.AddListener(() => {
            SwitchState(CardPanelState.ConsumablesCards);
        });

        actionButton.onClick.AddListener(() => {
            SwitchState(CardPanelState.ActionCards);
        });

        // When currentState still holds None, its default, SwitchState's equality check turns this
        // call into a no-op.
        SwitchState(CardPanelState.None);
    }

    /// <summary>
    /// In the card sets tab, UseBackButton returning false means the sets panel did not handle the
    /// back press, so the whole panel goes back.
    /// </summary>
    protected override void OnBackButtonClick()
    {
        if (currentState == CardPanelState.CardSets)
        {
            if (cardSetsPanel.UseBackButton() == false)
            {
                base.OnBackButtonClick();
            }
        }
        else
        {
            base.OnBackButtonClick();
        }
    }

    public void SwitchState(CardPanelState newState)
    {
        // Asking for the current state again does nothing, so no sound plays and no button is
        // restyled.
        if (currentState != newState)
        {
            currentState = newState;

            cardSetsPanel.SetActive(currentState == CardPanelState.CardSets);

            riderCardPanel.SetActive(currentState == CardPanelState.RiderCards);
            bullCardPanel.SetActive(currentState == CardPanelState.BullCards);
            consumablesCardPanel.SetActive(currentState == CardPanelState.ConsumablesCards);
            actionCardsPanel.SetActive(currentState == CardPanelState.ActionCards);

            AudioManager.Instance.PlayPiece(AudioManager.UI.CardFlap);

            // The active tab gets the active sprite, white text and a black outline, and idle tabs
            // get the reverse.
            cardSetsButton.GetComponent<Image>().sprite = newState == CardPanelState.CardSets ? activeButtonSprite : idleButtonSprite;
            ridersButton.GetComponent<Image>().sprite = newState == CardPanelState.RiderCards ? activeButtonSprite : idleButtonSprite;
            bullsButton.GetComponent<Image>().sprite = newState == CardPanelState.BullCards ? activeButtonSprite : idleButtonSprite;
            consumablesButton.GetComponent<Image>().sprite = newState == CardPanelState.ConsumablesCards ? activeButtonSprite : idleButtonSprite;
            actionButton.GetComponent<Image>().sprite = newState == CardPanelState.ActionCards ? activeButtonSprite : idleButtonSprite;

            cardSetsButton.GetComponentInChildren<Text>().color = newState == CardPanelState.CardSets ? Color.white : Color.black;
            cardSetsButton.GetComponentInChildren<Outline>().effectColor = currentState == CardPanelState.CardSets ? Color.black : Color.white;

            ridersButton.GetComponentInChildren<Text>().color = newState == CardPanelState.RiderCards ? Color.white : Color.black;
            ridersButton.GetComponentInChildren<Outline>().effectColor = currentState == CardPanelState.RiderCards ? Color.black : Color.white;

            bullsButton.GetComponentInChildren<Text>().color = newState == CardPanelState.BullCards ? Color.white : Color.black;
            bullsButton.GetComponentInChildren<Outline>().effectColor = currentState == CardPanelState.BullCards ? Color.black : Color.white;
                
            consumablesButton.GetComponentInChildren<Text>().color = newState == CardPanelState.ConsumablesCards ? Color.white : Color.black;
            consumablesButton.GetComponentInChildren<Outline>().effectColor = currentState == CardPanelState.ConsumablesCards ? Color.black : Color.white;

            actionButton.GetComponentInChildren<Text>().color = newState == CardPanelState.ActionCards ? Color.white : Color.black;
            actionButton.GetComponentInChildren<Outline>().effectColor = currentState == CardPanelState.ActionCards ? Color.black : Color.white;
        }
    }

    /// <summary>
    /// A refresh that is already running is not started again; a second call just relies on the
    /// first.
    /// </summary>
    void RefreshCards()
    {
        if (!refreshingCards)
        {
            refreshingCards = true;
            StartCoroutine(RefreshingCardsProcess());
        }
    }

    IEnumerator RefreshingCardsProcess()
    {
        // All four updates start before any waiting, so they run together and the wait lasts about
        // as long as the slowest one.
        CardsActionManager.Instance.UpdateInventory();
        CardsConsumablesManager.Instance.UpdateInventory();
        CardsCollectibleManager.Instance.UpdateInventory();
        CardSetManager.Instance.UpdateInventory();
            
        while(CardsActionManager.Instance.IsUpdatingInventory()) 
        {
            // Yielding a plain value makes the coroutine resume on the next frame, so each loop
            // checks once per frame.
            yield return 1;
        }

        while(CardsConsumablesManager.Instance.IsUpdatingInventory()) 
        {
            yield return 1;
        }

        while(CardsCollectibleManager.Instance.IsUpdatingInventory()) 
        {
            yield return 1;
        }

        while(CardSetManager.Instance.IsUpdatingInventory()) 
        {
            yield return 1;
        }

        AudioManager.Instance.PlayPiece(AudioManager.UI.CardFlap);

        refreshingCards = false;
    }

    /// <summary>
    /// Each overload keeps only cards with a count above zero and returns them as base Card
    /// objects; the three differ only in list type.
    /// </summary>
    private List<Card> GetOwnedCards(List<CardAction> cards)
    {
        List<Card> result = new List<Card>();
        for (int i = 0 ; i < cards.Count ; i++)
        {
            if (cards[i].count > 0)
            {
                result.Add(cards[i]);
            }
        }
        return result;
    }

    private List<Card> GetOwnedCards(List<CardConsumable> cards)
    {
        List<Card> result = new List<Card>();
        for (int i = 0 ; i < cards.Count ; i++)
        {
            if (cards[i].count > 0)
            {
                result.Add(cards[i]);
            }
        }
        return result;
    }

    private List<Card> GetOwnedCards(List<CardCollectible> cards)
    {
        List<Card> result = new List<Card>();
        for (int i = 0 ; i < cards.Count ; i++)
        {
            if (cards[i].count > 0)
            {
                result.Add(cards[i]);
            }
        }
        return result;
    }

    protected override void OnTweenInBegin()
    {
        base.OnTweenInBegin();
    }

    /// <summary>
    /// Order matters here: the overlay blocks input first, then the refresh runs, and the tab
    /// switches only once every manager has finished.
    /// </summary>
    protected override IEnumerator TweenInPanel ()
    {
        StartLoadingPanel();
        RefreshCards();

        while(refreshingCards) 
        {
            yield return 1;
        }

        // This opens the card sets tab after loading, unless that tab is already the current
        // state.
        SwitchState(CardPanelState.CardSets);

        FinishLoadingPanel();
    }

    private void StartLoadingPanel()
    {
        BackButton.interactable = false;

        loadingOverlay.alpha = 1;
        loadingOverlay.blocksRaycasts = true;
        loadingOverlay.interactable = true;
    }

    /// <summary>
    /// The overlay stops blocking input at once, while its alpha fades from 1 to 0 over 0.2s.
    /// </summary>
    private void FinishLoadingPanel()
    {
        BackButton.interactable = true;

        TweenTGManager.Instance.StartTween(0.2f, (float f) =>
                {
                    loadingOverlay.alpha = 1 - f;
                });

        loadingOverlay.blocksRaycasts = false;
        loadingOverlay.interactable = false;
    }
}
