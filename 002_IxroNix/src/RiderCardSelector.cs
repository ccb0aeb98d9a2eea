/*
 * Slide-up card picker. Each ShowSelection variant stores a callback, filters the player's owned
 * cards, fills the selector and tweens the background in and the panel up from y = -1000. Clicking
 * a card delivers it to the callback and plays a scale pulse before the selector hides, while
 * clicking the background hides it without a choice. When hidden, the panel is parked at y =
 * -1000, inactive and with a background that does not block raycasts, the state Awake and
 * OnDisable both restore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class RiderCardSelector : CardSelector
{
    public enum selectableCardType
    {
        actionStrength,
        actionBalance,
        actionComposure    
    }

    public CanvasGroup selectorBackground;
    [SerializeField] Text header;

    /// <summary>
    /// Set by every ShowSelection variant and invoked on click, so a show call must come before any
    /// card click.
    /// </summary>
    Action<Card> deliverSelectedCard;
    Action toggleOffPrevious;

    protected override bool useToggle { get { return false; } }

    /// <summary>
    /// Also runs base Setup and wires the background button to HideSelector once, before parking
    /// and deactivating the panel.
    /// </summary>
    void Awake()
    {
        selectorBackground.alpha = 0;
        selectorBackground.blocksRaycasts = false;
        selectorBackground.interactable = false;

        selectorBackground.gameObject.GetComponent<Button>().onClick.AddListener(HideSelector);

        Setup();

        Vector3 localPos = transform.localPosition;
        localPos.y = -1000;
        transform.localPosition = localPos;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles the element currently showing card; null, or a card not in the selection, changes
    /// nothing.
    /// </summary>
    private void SetSelectedCard(Card card)
    {
        if (card == null)
            return;

        for (int i = 0; i < cardElements.Count; i++)
        {
            if (cardElements[i].activeCard == card)
            {
                ToggleCard(cardElements[i]);
                return;
            }
        }
    }

    public void ShowSelection(EquippableCardButton sourceButton, RiderStats activeRider, Action<Card> onCardSelected, string message = null)
    {
        // The wrapper updates the source button before passing the card to the caller's callback.
        deliverSelectedCard = (Card card) =>
        {
            sourceButton.SetCard(card, activeRider);
            onCardSelected(card);
        };

        if (sourceButton.cardType == EquippableCardButton.CardType.consumable) {
            List<CardConsumable> crateCardList = CardsConsumablesManager.Instance.GetOwnedEntities();

            // Iterating backwards keeps indices valid while removing; consumables stay only if
            // they are equippable and of a defined type.
            for (int i = crateCardList.Count - 1; i >= 0; i--)
            {
                if (!crateCardList[i].IsEquippable() || crateCardList[i].type == ConsumableType.UNDEFINED)
                {
                    crateCardList.RemoveAt(i);
                }
            }

            SetCardSelection(crateCardList);
            ShowSelector();

            SetSelectedCard(sourceButton.activeCard);

        } else {

            List<CardAction> crateCardList = CardsActionManager.Instance.GetOwnedEntities();

            for (int i = crateCardList.Count - 1; i >= 0; i--)
            {
                // Action cards need a spare copy: count 3 with 2 equipped stays, while count 2
                // with 2 equipped is removed.
                if (crateCardList[i].type != sourceButton.actionType ||
                    crateCardList[i].count <= crateCardList[i].equippedCards)
                {
                    crateCardList.RemoveAt(i);
                }
            }

            SetCardSelection(crateCardList);
            ShowSelector();

            SetSelectedCard(sourceButton.activeCard);
        }

        // With no message the header keeps its previous text.
        if (header != null && !string.IsNullOrEmpty(message))
        {
            header.text = message;
        }
    }

    public void ShowSelection(ActionType type, Action<Card> deliverSelectedCard)
    {
        this.deliverSelectedCard = deliverSelectedCard;

        List<CardAction> crateCardList = CardsActionManager.Instance.GetOwnedEntities();

        for (int i = crateCardList.Count - 1; i >= 0; i--)
        {
            if (crateCardList[i].type != type ||
                crateCardList[i].equippedCards >= crateCardList[i].count)
            {
                crateCardList.RemoveAt(i);
            }
        }

        // If no matching card has a spare copy, the selector is not shown and the callback is
        // never called.
        if (crateCardList.Count > 0)
        {
            Debug.Log("owned cards count " + crateCardList.Count);

            SetCardSelection(crateCardList);
            ShowSelector();
        }


    }


    public void ShowSelectionConsumables(Action<Card> deliverSelectedCard, List<CardConsumable> cardsToSkipIfOnlyOne = null)
    {
        this.deliverSelectedCard = deliverSelectedCard;

        List<CardConsumable> crateCardList = CardsConsumablesManager.Instance.GetOwnedEntities();
        List<CardConsumable> filteredCards;

        // A listed card is dropped only when its owned count is 1 or less, so with count 2 it
        // stays; null entries in the list are ignored.
        if (cardsToSkipIfOnlyOne != null)
        {
            filteredCards = new List<CardConsumable>();
            for (int j = 0; j < crateCardList.Count; j++)
            {
                bool canAdd = true;

                for (int i = 0; i < cardsToSkipIfOnlyOne.Count; i++)
                {
                    if (cardsToSkipIfOnlyOne[i] == null)
                        continue;

                    if (crateCardList[j].playfabID.Equals(cardsToSkipIfOnlyOne[i].playfabID))
                    {
                        if (crateCardList[j].count <= 1)
                        {
                            canAdd = false;
                            break;
                        }
                        
                    }
                }

                if (canAdd)
                {
                    filteredCards.Add(crateCardList[j]);
                }

            }

        } else
        {
            // Without a skip list every owned consumable is offered, with no equippable or type
            // check.
            filteredCards = new List<CardConsumable>(crateCardList);
        }

        Debug.Log("owned cards count " + crateCardList.Count);

        SetCardSelection(filteredCards);
        ShowSelector();
    }


    private void OnDisable()
    {
        selectorBackground.alpha = 0;
        selectorBackground.blocksRaycasts = false;
        selectorBackground.interactable = false;

        Vector3 localPos = transform.localPosition;
        localPos.y = -1000;
        transform.localPosition = localPos;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The object is activated before the tweens start; the background fades in over 0.2 s while
    /// the panel slides up over 0.4 s.
    /// </summary>
    void ShowSelector()
    {
        toggleOffPrevious = null;

        gameObject.SetActive(true);
        TweenTGManager.Instance.StartTween(0.2f, f =>
        {
            selectorBackground.alpha = f;
        });
        selectorBackground.blocksRaycasts = true;
        selectorBackground.interactable = true;

        TweenTGManager.Instance.StartTween(0.4f, f =>
        {
            Vector3 localPos = transform.localPosition;
            localPos.y = EasingUtility.Interpolate(-1000, 0, f, TweenTG.defaultEaseMode);
            transform.localPosition = localPos;
        });
    }


    void HideSelector()
    {
        TweenTGManager.Instance.StartTween(0.2f, f =>
        {
            selectorBackground.alpha = 1 - f;
        });
        // Raycast blocking is turned off at once, so the background ignores clicks during the
        // fade; the panel is deactivated and cleared only when the slide ends.
        selectorBackground.blocksRaycasts = false;
        selectorBackground.interactable = false;

        TweenTGManager.Instance.StartTween(0.4f, f =>
        {
            Vector3 localPos = transform.localPosition;
            localPos.y = EasingUtility.Interpolate(0, -1000, f, TweenTG.defaultEaseMode);
            transform.localPosition = localPos;

        }, () =>
        {
            gameObject.SetActive(false);
            Clear();
        });
    }


    /// <summary>
    /// The card is delivered immediately, but the 0.4 s scale pulse to 1.65 runs first and only its
    /// completion hides the selector.
    /// </summary>
    protected override void OnCardClicked(CardElementUI element)
    {
        AudioManager.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.GenericButton);


        TweenTGManager.Instance.StartTween(0.4f, f =>
        {
            element.transform.localScale = Vector3.one * EasingUtility.Interpolate(1f, 1.65f, f, Easing.Mode.EASE_OUT_SINE);
        }, () =>
        {
            HideSelector();
        });

        deliverSelectedCard(element.activeCard);

        if (toggleOffPrevious != null)
        {
            toggleOffPrevious();
        }
    }

    protected void ToggleCard(CardElementUI element)
    {
        AudioManager.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.GenericButton);

        if (toggleOffPrevious != null)
        {
            toggleOffPrevious();
        }

        // toggleOffPrevious is stored only when useToggle is true, which this class overrides to
        // false.
        if (useToggle)
        {
            this.toggleOffPrevious = element.ToggleOff;
        }
    }


    /// <summary>
    /// Unlike OnCardClicked, hiding starts at once alongside the 0.2 s pulse to scale 2, and the
    /// element's scale is put back to 1 when the pulse ends.
    /// </summary>
    protected override void OnCardClickedToggled(CardElementUI element)
    {
        deliverSelectedCard(element.activeCard);

        AudioManager.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.GenericButton);

        TweenTGManager.Instance.StartTween(0.2f, f =>
        {
            element.transform.localScale = Vector3.one* EasingUtility.Interpolate(1f, 2f, f, TweenTG.defaultEaseMode) ;
        }, () =>
        {
            element.transform.localScale = Vector3.one;
        });

        HideSelector();
        element.ToggleOff();
    }
}
