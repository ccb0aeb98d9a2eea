/*
 * Drives the pre-ride lineup panel: it shows the session's selected rider and bull, fills the
 * action and consumable card slots from the rider's cards, and lets the player swap cards through
 * a card selector. Card counts are read once in Awake and decide which tutorial hint runs when the
 * panel tweens in: the consumable hint first, then the action hint, then the ride hint, each
 * locking other controls. Choosing a card writes it to the rider (and to the session for
 * consumables), marks the hint complete and moves on to the next hint. The start button completes
 * the versus step in the session and clears both selections.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using IxroNix;
using UnityEngine.UI;

public class VersusUIPanel : BasePanelUI
{
    [SerializeField]
    private GameObject lineupObjects;

    [SerializeField]
    private EntitySelectionController bullSelectionController;
    [SerializeField]
    private EntitySelectionController riderSelectionController;
    [SerializeField]
    private BullStatsPanel bullStatsPanel;
    [SerializeField]
    private RiderStatsPanel riderStatsPanel;
    [SerializeField]
    private CanvasGroup noCardsAvailableCanvasGroup;

    [SerializeField]
    private Button startButton;
    [SerializeField]
    private TutorialHintUI consumableTutorialHint;
    [SerializeField]
    private TutorialHintUI actionTutorialHint;
    [SerializeField]
    private TutorialHintUI rideTutorialHint;

    /// <summary>
    /// Rebuilt in Awake from the three slot lists in the order static, temporary, consumable; used
    /// to toggle the interactivity of every button at once.
    /// </summary>
    public List<EquippableCardButton> allButtons;
    public List<EquippableCardButton> staticActionCardButtons;
    public List<EquippableCardButton> temporaryActionCardButtons;
    public List<EquippableCardButton> consumableCardButtons;
    public Text confirmText;
    public GameObject confirmObject;
    public Button confirmButton;
    public Button cancelConfirmButton;

    public RiderCardSelector cardSelector;

    private const string MSG_STATIC = "Cards equipped in the static slot stay equipped until they are replaced.";
    private const string MSG_TEMP = "Cards equipped in the temporary slot are consumed after one ride.";
    private const string MSG_CONS = "Cards equipped in the power-up slot are consumed after activating it while riding.";

    /// <summary>
    /// Owned consumable count and owned action card counts per type, read once in Awake and not
    /// refreshed afterwards.
    /// </summary>
    private int numCardsCon;
    private int numCardsCom;
    private int numCardsBal;
    private int numCardsStr;

    private int randomID;

    private void Awake()
    {
        randomID = Random.Range(0, 30000);
        startButton.onClick.AddListener(() => {
            SingletonBehaviour<AudioManager>.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.GenericButton, false);
            // Marks the versus step complete in the active session before the two selections are
            // cleared.
            SingletonBehaviour<TournamentManager>.Instance.ActiveSession.CompletedVersus();
            riderSelectionController.ClearSelection();
            bullSelectionController.ClearSelection();
            rideTutorialHint.CompletedTutorial();
        });
        noCardsAvailableCanvasGroup.alpha = 0f;
        // Replaced here, so any contents set in the inspector are discarded.
        allButtons = new List<EquippableCardButton>();
        allButtons.AddRange(staticActionCardButtons);
        allButtons.AddRange(temporaryActionCardButtons);
        allButtons.AddRange(consumableCardButtons);
        numCardsCon = SingletonBehaviour<CardsConsumablesManager>.Instance.GetNumConsumables();
        SingletonBehaviour<CardsActionManager>.Instance.GetOwnedCounts(ref numCardsCom, ref numCardsBal, ref numCardsStr);
    }

    private bool IsActionTutorialAvailable()
    {
        // True when any action card type is owned and the action hint has not been completed.
        return (numCardsCom > 0 || numCardsBal > 0 || numCardsStr > 0) && !actionTutorialHint.IsCompleted();
    }
    private bool IsConsumableTutorialAvailable()
    {
        return numCardsCon > 0 && !consumableTutorialHint.IsCompleted();
    }

    protected override void OnTweenInBegin()
    {
        base.OnTweenInBegin();
    }


    protected override IEnumerator TweenInPanel()
    {
        lineupObjects.gameObject.SetActive(true);
        bullSelectionController.statsPanel = bullStatsPanel;
        riderSelectionController.statsPanel = riderStatsPanel;
        noCardsAvailableCanvasGroup.gameObject.SetActive(false);
        // SetupData runs one frame after the lineup objects are activated.
        yield return null;
        SetupData();
        // Only one hint is shown, in the priority consumable, action, ride; the ride hint enables
        // the start button but leaves the card buttons as they were, and with no hint pending
        // every control is unlocked.
        if (IsConsumableTutorialAvailable())
        {
            ShowConsumableTutorialHint();
        }
        else if (IsActionTutorialAvailable())
        {
            ShowActionTutorialHint();
        }
        else if (!rideTutorialHint.IsCompleted())
        {
            ShowRideTutorialHint();
        } else
        {

            startButton.interactable = true;
            for (int i = 0; i < allButtons.Count; i++)
            {
                allButtons[i].button.interactable = true;
            }
        }
    }
    protected override IEnumerator TweenOutPanel()
    {
        yield return null;
        // Hides the lineup and any open confirmation; only the bull selection is cleared here.
        lineupObjects.gameObject.SetActive(false);
        confirmObject.SetActive(false);
        bullSelectionController.ClearSelection();
    }

    protected override void OnTweenInComplete()
    {
        base.OnTweenInComplete();
    }
    protected override void OnTweenOutComplete()
    {
        base.OnTweenOutComplete();
        // Hides the ride hint immediately once the panel has tweened out.
        rideTutorialHint.SetActiveInstant(false);
    }

    private void SetupData()
    {
        var bull = SingletonBehaviour<TournamentManager>.Instance.ActiveSession.selectedBull;
        var rider = SingletonBehaviour<TournamentManager>.Instance.ActiveSession.selectedRider;
        riderSelectionController.ClearSelection();
        bullSelectionController.ClearSelection();
        // The forced selection shows the session's rider and bull with their lineup assets.
        riderSelectionController.AddAndSetSelectableForced(rider, rider.GetLineupAsset().transform);
        bullSelectionController.AddAndSetSelectableForced(bull, bull.GetLineupAsset().transform);

        // Static slot i maps to composure (0), balance (1) or otherwise strength; temporary slots
        // are offset by 3, so temporary slot 0 reads cardData[3].
        var cardData = rider.GetActionCards();
        for (int i = 0; i < staticActionCardButtons.Count; i++)
        {
            staticActionCardButtons[i].SetCardTypeAndSlot(EquippableCardButton.CardType.staticAction, i == 0 ? ActionType.COMPOSURE : (i == 1 ? ActionType.BALANCE : ActionType.STRENGTH), i);
            staticActionCardButtons[i].SetCard(cardData[i], rider);
        }
        for (int i = 0; i < temporaryActionCardButtons.Count; i++)
        {
            temporaryActionCardButtons[i].SetCardTypeAndSlot(EquippableCardButton.CardType.tempAction, i == 0 ? ActionType.COMPOSURE : (i == 1 ? ActionType.BALANCE : ActionType.STRENGTH), i + 3);
            temporaryActionCardButtons[i].SetCard(cardData[i + 3], rider);
        }
        // Compares the two consumable buttons' current cards by reference before they are
        // reassigned; when both hold the same card, the first button's lastCount is reduced by
        // one.
        if ((object)consumableCardButtons[0].activeCard == consumableCardButtons[1].activeCard)
        {
            consumableCardButtons[0].lastCount--;
        }
        for (int i = 0; i < consumableCardButtons.Count; i++)
        {
            consumableCardButtons[i].SetCardTypeAndSlot(EquippableCardButton.CardType.consumable, i);
            consumableCardButtons[i].SetCard(rider.GetConsumableCards()[i], rider);
            // Mirrors each displayed consumable into the session slot with the same index.
            SingletonBehaviour<TournamentManager>.Instance.ActiveSession.SetConsumableSlot((CardConsumable)consumableCardButtons[i].activeCard, i);
        }

        // Hooks each button to this panel for the availability check, for opening the selector and
        // for the no-cards message.
        for (int i = 0; i < allButtons.Count; i++)
        {
            allButtons[i].OnCheckIfThereIsCards = AvailableCards;
            allButtons[i].OnOpenCardSelection = ShowCardSelection;
            allButtons[i].OnShowNoCards = ShowNoCardsMessage;
        }
    }

    private void ShowNoCardsMessage()
    {
        noCardsAvailableCanvasGroup.gameObject.SetActive(true);
        // Fades in over 0.3 s, then out over 1 s, then deactivates the message.
        TweenTG.Tween(noCardsAvailableCanvasGroup, 0f, 1f, 0.3f, IxroNix.Easing.Mode.EaseInOutQuad, () => {
            TweenTG.Tween(noCardsAvailableCanvasGroup, 1f, 0f, 1f, IxroNix.Easing.Mode.QuintIn, () => {
                noCardsAvailableCanvasGroup.gameObject.SetActive(false);
            });
        });
    }

    private void ShowConsumableTutorialHint()
    {
        startButton.interactable = false;
        for(int i = 0; i < allButtons.Count; i++)
        {
            allButtons[i].button.interactable = false;
        }
        // Only the first consumable slot stays clickable, which steers the player to it.
        consumableCardButtons[0].button.interactable = true;

        consumableTutorialHint.SetActive(true);
    }

    private void ShowActionTutorialHint()
    {
        // Picks the first owned type in the order composure, balance, strength; e.g. 0 composure
        // and 2 balance cards put the hint on the balance slot.
        if(numCardsCom > 0)
        {
            SetActionTutorialHintTo(ActionType.COMPOSURE);
        } else if(numCardsBal > 0)
        {
            SetActionTutorialHintTo(ActionType.BALANCE);
        } else if(numCardsStr > 0)
        {
            SetActionTutorialHintTo(ActionType.STRENGTH);
        } else
        {
            SetActionTutorialHintTo(ActionType.UNDEFINED);
        }
    }

    private void SetActionTutorialHintTo(ActionType type)
    {
        // UNDEFINED leaves every control unchanged and shows no hint.
        if(type == ActionType.UNDEFINED)
        {
            return;
        }
        startButton.interactable = false;
        for (int i = 0; i < allButtons.Count; i++)
        {
            allButtons[i].button.interactable = false;
        }
        for (int i = 0; i < staticActionCardButtons.Count; i++)
        {
            // Only the first static slot of the matching type is enabled and has the hint placed
            // over it.
            if(staticActionCardButtons[i].actionType == type)
            {
                staticActionCardButtons[i].button.interactable = true;
                actionTutorialHint.SetPosition(staticActionCardButtons[i].transform.position);
                actionTutorialHint.SetActive(true);
                break;
            }
        }
    }

    private void ShowRideTutorialHint()
    {
        rideTutorialHint.SetActive(true);
        startButton.interactable = true;
    }

    private void ShowCardSelection(EquippableCardButton cardButton)
    {
        // Opens the selector; its callback stores the chosen card and advances the tutorial chain,
        // and the last argument picks the explanatory message for the slot's type.
        System.Action OnReplaceCard = () =>
        {
            cardSelector.ShowSelection(cardButton, SingletonBehaviour<TournamentManager>.Instance.ActiveSession.selectedRider, (Card card) =>
            {
                if (cardButton.cardType == EquippableCardButton.CardType.consumable)
                {
                    // Consumables are written both to the rider and to the session's slot; the
                    // chain then moves to the action hint if one is available, otherwise to the
                    // ride hint.
                    SingletonBehaviour<TournamentManager>.Instance.ActiveSession.selectedRider.SetConsumableCard(card, cardButton.cardSlot);
                    SingletonBehaviour<TournamentManager>.Instance.ActiveSession.SetConsumableSlot((CardConsumable)card, cardButton.cardSlot);
                    consumableTutorialHint.CompletedTutorial();
                    if (IsActionTutorialAvailable())
                    {
                        ShowActionTutorialHint();
                    }
                    else
                    {
                        ShowRideTutorialHint();
                    }
                }
                else
                {
                    // Action cards go only to the rider, and the rider stats panel is refreshed
                    // after the change.
                    SingletonBehaviour<TournamentManager>.Instance.ActiveSession.selectedRider.SetActionCard(card, cardButton.cardSlot);
                    riderStatsPanel.UpdateData();
                    actionTutorialHint.CompletedTutorial();
                    ShowRideTutorialHint();
                }
            }, cardButton.cardType == EquippableCardButton.CardType.consumable ? MSG_CONS : (cardButton.cardType == EquippableCardButton.CardType.staticAction ? MSG_STATIC : MSG_TEMP));
        };

        // Replacing an equipped action card asks for confirmation first; consumable slots and
        // empty action slots open the selector directly.
        if(cardButton.cardType != EquippableCardButton.CardType.consumable && cardButton.activeCard != null)
        {
            string message = "Replacing an Action card consumes it!";
            ShowConfirmation(message, false, OnReplaceCard);
        } else
        {
            OnReplaceCard.Invoke();
        }
    }

    private bool AvailableCards(EquippableCardButton cardButton)
    {
        if (cardButton.cardType == EquippableCardButton.CardType.consumable)
        {
            // A consumable slot needs an unequipped consumable; an action slot needs any owned
            // card of the slot's action type.
            return (SingletonBehaviour<CardsConsumablesManager>.Instance.GetNumConsumablesUnequipped() > 0);
        } else
        {
            List<CardAction> cards = SingletonBehaviour<CardsActionManager>.Instance.GetOwnedCardsOfType(cardButton.actionType);
            return (cards.Count > 0);
        }
    }

    private void ShowConfirmation(string message, bool skip, System.Action OnConfirm)
    {
        if (skip)
        {
            OnConfirm.Invoke();
        } else
        {
            confirmObject.SetActive(true);
            confirmText.text = message;
            // Assigning new click events, rather than adding to them, drops the listeners of any
            // earlier confirmation, so only the latest OnConfirm runs.
            confirmButton.onClick = new Button.ButtonClickedEvent();
            confirmButton.onClick.AddListener(() =>
            {
                confirmObject.SetActive(false);
                OnConfirm.Invoke();
            });
            cancelConfirmButton.onClick = new Button.ButtonClickedEvent();
            // Cancel only hides the dialog, and OnConfirm is not invoked.
            cancelConfirmButton.onClick.AddListener(() =>
            {
                confirmObject.SetActive(false);
            });
        }
    }
}
