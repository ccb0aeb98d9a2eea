/*
 * Shows one reward entry on a map point's details: it sets the name and the locked caption, then
 * picks a visual for the reward from its item class. Booster packs get a fixed icon. Card classes
 * with custom data are built into a card model by ConstructCardFromData and shown through an
 * instantiated card prefab that SetupCardRect places under iconRoot. Anything else gets the
 * unknown icon. SetupCardRect adds the card's graphics to unlockedAffecteds, which SetAvailable
 * later recolors, so SetData has to run before SetAvailable for the card to be tinted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapPointDetailsRewardItem : MonoBehaviour {
    [SerializeField] private GameObject unknownObjectIcon;
    [SerializeField] private GameObject boosterPackIcon;
    [SerializeField] private RectTransform iconRoot;
    [SerializeField] private ActionCardElementUI actionCardPrefab;
    [SerializeField] private ConsumableCardElementUI consumableCardPrefab;
    [SerializeField] private CollectibleCardElementUI collectibleCardPrefab;
    [SerializeField] private Text displayText;
    [SerializeField] private Text lockedText;
    [SerializeField] private RectTransform lockedObject;
    [SerializeField] private Color unlockedColor;
    [SerializeField] private float cardScale;
    /// <summary>
    /// Graphics tinted with unlockedColor by SetAvailable(false); the list starts with whatever is
    /// assigned in the inspector and grows with every card graphic that SetupCardRect places.
    /// </summary>
    [SerializeField] private List<Graphic> unlockedAffecteds = new List<Graphic>();

    /// <summary>
    /// itemClass must be non-null because it is lowercased before any check; customData may be
    /// null, which gives the unknown icon unless the class names a booster pack.
    /// </summary>
    public void SetData(string lockedDisplayText, string displayName, string itemClass, string description, JSONObject customData) {
        displayText.text = displayName;
        lockedText.text = lockedDisplayText;
        // Both icons are reset first so that only the one chosen below stays visible when the item
        // is set up again.
        unknownObjectIcon.SetActive(false);
        boosterPackIcon.SetActive(false);
        // Matching is case-insensitive and by substring, so both "BoosterPack_Gold" and
        // "boosterpack" select the booster icon.
        string itemClassFixed = itemClass.ToLowerInvariant();
        // The booster check comes before the card checks, so a class containing both "boosterpack"
        // and "action" shows the booster icon.
        if (itemClassFixed.Contains("boosterpack")) {
            //Booster Pack
            boosterPackIcon.SetActive(true);
        } else if (customData != null) {
            //Cards
            CardTypes cardType;
            Card newCard = ConstructCardFromData(itemClassFixed, displayName, description, customData, out cardType);
            switch (cardType) {
                case CardTypes.Action:
                    CardElementUI cardElement = Instantiate(actionCardPrefab);
                    cardElement.enableGrayScale = false;
                    cardElement.SetCardData(newCard, false);
                    SetupCardRect(cardElement.transform as RectTransform);
                    break;
                case CardTypes.Consumable:
                    ConsumableCardElementUI consumableElement = Instantiate(consumableCardPrefab);
                    consumableElement.enableGrayScale = false;
                    consumableElement.SetCardData(newCard, false);
                    SetupCardRect(consumableElement.transform as RectTransform);
                    break;
                case CardTypes.Collectible:
                    CollectibleCardElementUI collectibleElement = Instantiate(collectibleCardPrefab);
                    collectibleElement.enableGrayScale = false;
                    collectibleElement.SetCardData(newCard, false);
                    SetupCardRect(collectibleElement.transform as RectTransform);
                    break;
                // Reached when the class names no known card kind or Populate threw; in both cases
                // no card was built.
                case CardTypes.NotValidCard:
                default:
                    unknownObjectIcon.SetActive(true);
                    break;
            }
        } else {
            unknownObjectIcon.SetActive(true);
        }
    }

    /// <summary>
    /// Picks the card kind by the first keyword found in the lowercased class, in the order action,
    /// consumable, collectible, so "actioncollectible" builds an action card. The card gets its
    /// name and description, then Populate fills the rest from customData. Any exception is logged
    /// and turned into a null card with NotValidCard.
    /// </summary>
    private Card ConstructCardFromData(string itemClass, string displayName, string description, JSONObject customData, out CardTypes cardType) {
        try {
            if (itemClass.Contains("action")) {
                CardAction newCardAction = new CardAction {
                    name = displayName,
                    description = description
                };
                newCardAction.Populate(customData);
                cardType = CardTypes.Action;
                return newCardAction;
            } else if (itemClass.Contains("consumable")) {
                CardConsumable newCardConsumable = new CardConsumable {
                    name = displayName,
                    description = description
                };
                newCardConsumable.Populate(customData);
                cardType = CardTypes.Consumable;
                return newCardConsumable;
            } else if (itemClass.Contains("collectible")) {
                CardCollectible newCardCollectible = new CardCollectible {
                    name = displayName,
                    description = description
                };
                newCardCollectible.Populate(customData);
                cardType = CardTypes.Collectible;
                return newCardCollectible;
            } else {
                cardType = CardTypes.NotValidCard;
                return null;
            }
        } catch (Exception e) {
            Debug.LogErrorFormat("Failed to construct card from data: {0} {1} {2}", e.Message, e.Source, e.Data);
            cardType = CardTypes.NotValidCard;
            return null;
        }
    }

    /// <summary>
    /// A null rect is ignored, as happens when the instance's transform is not a RectTransform.
    /// </summary>
    private void SetupCardRect(RectTransform cardRect) {
        if (cardRect == null) {
            return;
        }
        cardRect.SetParent(iconRoot);
        // cardScale is applied on all three axes; a value of 0.5 shows the card at half its prefab
        // size.
        cardRect.localScale = new Vector3(cardScale, cardScale, cardScale);
        //Setup the rect
        cardRect.anchorMin = new Vector2(0.5f, 0.5f);
        cardRect.anchorMax = new Vector2(0.5f, 0.5f);
        cardRect.anchoredPosition = Vector2.zero;
        //Add all graphic Elements to the unlocked list
        Graphic[] elements = cardRect.GetComponentsInChildren<Graphic>();
        unlockedAffecteds.AddRange(elements);
    }

    /// <summary>
    /// The locked object's visibility follows the flag directly. Only when the flag is false are
    /// the tracked graphics recolored, and nothing here restores their earlier colors when it is
    /// true.
    /// </summary>
    public void SetAvailable(bool enabled) {
        lockedObject.gameObject.SetActive(enabled);
        if (!enabled) {
            for (int i = 0; i < unlockedAffecteds.Count; i++) {
                unlockedAffecteds[i].color = unlockedColor;
            }
        }
    }

    /// <summary>
    /// Result of ConstructCardFromData; NotValidCard makes SetData show the unknown icon.
    /// </summary>
    private enum CardTypes {
        Action,
        Consumable,
        Collectible,
        NotValidCard
    }
}
