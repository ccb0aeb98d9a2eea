/*
 * Shows one equip slot as a button holding a card, which is either a consumable or a static or
 * temporary action card. A click plays a sound, then asks OnCheckIfThereIsCards through the
 * owner's delegates whether any cards can go in the slot, and opens the card selection or the
 * no-cards notice. SetCard compares the new card with the slot's saved state (activeCard,
 * lastCount, activeRider). When the same rider's card was used up or its count went down, it plays
 * the consume animation and redraws only afterwards; otherwise it redraws at once. Every animation
 * chains TweenTGManager tweens through their completion callbacks to scale the button or drain its
 * images.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class EquippableCardButton: MonoBehaviour
{
    public Sprite antiSpurCardThumb;
    public Sprite spurCardThumb;
    public Sprite healCardThumb;

    public Sprite composureCardThumb;
    public Sprite balanceCardThumb;
    public Sprite strengthCardThumb;

    public Sprite composureCardOverlay;
    public Sprite balanceCardOverlay;
    public Sprite strengthCardOverlay;

    public Text cornerText;

    public GameObject staticSymbol;
    public GameObject tempSymbol;

    public int cardSlot;
    public Card activeCard;

    public Button button;
    public Image backgroundImage;
    public Image overlayImage;

    public Action OnButtonClicked;
    public Action<EquippableCardButton> OnOpenCardSelection;
    /// <summary>
    /// ButtonClicked calls OnCheckIfThereIsCards and then OnOpenCardSelection or OnShowNoCards with
    /// no null check, so the owner must assign all three before the button can be clicked.
    /// </summary>
    public Func<EquippableCardButton, bool> OnCheckIfThereIsCards;
    public Action OnShowNoCards;

    public CardType cardType;
    public ActionType actionType;

    /// <summary>
    /// This is the rider from the previous SetCard; it decides whether a change counts as consuming
    /// a card.
    /// </summary>
    private RiderStats activeRider;

    public enum CardType
    {
        consumable,
        staticAction,
        tempAction,
    };

    /// <summary>
    /// Awake takes the Button from the same GameObject and starts the slot blank, showing no card
    /// images and no corner text.
    /// </summary>
    void Awake()
    {
    	button = gameObject.GetComponent<Button>();
    	button.onClick.AddListener(ButtonClicked);

    	overlayImage.gameObject.SetActive(false);
    	backgroundImage.gameObject.SetActive(false);

        cornerText.text = String.Empty;
    }

    void ButtonClicked()
    {
        AudioManager.Instance.PlayPiece(AudioManager.UI.GenericButton);

        if (OnCheckIfThereIsCards(this))
        {
    	   OnOpenCardSelection(this);
        }
        else
        {
            OnShowNoCards();
        }
    }

    /// <summary>
    /// This overload is for slots with no action kind; it stores ActionType.UNDEFINED.
    /// </summary>
    public void SetCardTypeAndSlot(CardType cardType, int slot)
    {
        SetCardTypeAndSlot(cardType, ActionType.UNDEFINED, slot);
    }

    public void SetCardTypeAndSlot(CardType cardType, ActionType actionType, int slot)
    {
        this.cardSlot = slot;
        this.cardType = cardType;
        this.actionType = actionType;

        // While the slot is empty, these symbols show which kind of card it takes, and SetCard
        // hides them once a card is shown.
        staticSymbol.SetActive(cardType == CardType.staticAction);
        tempSymbol.SetActive(cardType == CardType.tempAction);
    }

    /// <summary>
    /// Scales up to 1.5x over 0.3s with BackEaseOut, and the completion callback then eases back to
    /// 1x over 1.5s, 1.8s in all.
    /// </summary>
    public void BigBounce()
    {
        TweenTGManager.Instance.StartTween(0.3f, (float f) =>
            {
                transform.localScale = EasingUtility.Interpolate(1, 1.5f, f, Easing.Mode.BackEaseOut) * Vector3.one;
            }, 
            () =>
            {
                TweenTGManager.Instance.StartTween(1.5f, (float f) =>
                {
                    transform.localScale = EasingUtility.Interpolate(1.5f, 1, f, Easing.Mode.QuinticEaseInOut) * Vector3.one;
                });
            }
        );
    }

    /// <summary>
    /// Scales up to 1.14x and back over 0.2s + 0.3s, both with SineInOut.
    /// </summary>
    protected void SmallBounce()
    {
        TweenTGManager.Instance.StartTween(0.2f, (float f) =>
            {
                transform.localScale = EasingUtility.Interpolate(1, 1.14f, f, Easing.Mode.SineInOut) * Vector3.one;
            }, 
            () =>
            {
                TweenTGManager.Instance.StartTween(0.3f, (float f) =>
                {
                    transform.localScale = EasingUtility.Interpolate(1.14f, 1, f, Easing.Mode.SineInOut) * Vector3.one;
                });
            }
        );
    }

    /// <summary>
    /// Plays two pulses up to 1.2x and back, each 0.3s + 1.5s, nested through completion callbacks,
    /// so the whole effect lasts 3.6s.
    /// </summary>
    public void HighlightBounce()
    {
        TweenTGManager.Instance.StartTween(0.3f, (float f) =>
            {
                transform.localScale = EasingUtility.Interpolate(1, 1.2f, f, Easing.Mode.BackEaseOut) * Vector3.one;
            }, 
            () =>
            {
                TweenTGManager.Instance.StartTween(1.5f, (float f) =>
                {
                    transform.localScale = EasingUtility.Interpolate(1.2f, 1, f, Easing.Mode.QuinticEaseInOut)* Vector3.one;
                }, () =>
                {
                    TweenTGManager.Instance.StartTween(0.3f, (float f) =>
                    {
                        transform.localScale = EasingUtility.Interpolate(1, 1.2f, f, Easing.Mode.BackEaseOut) * Vector3.one;
                    }, 
                    () =>
                    {
                        TweenTGManager.Instance.StartTween(1.5f, (float f) =>
                        {
                            transform.localScale = EasingUtility.Interpolate(1.2f, 1, f, Easing.Mode.QuinticEaseInOut) * Vector3.one;
                        });
                    });
                });
            }
        );
    }

    /// <summary>
    /// Runs three tweens in order: grow to 1.14x for 0.2s, drain both images for 1.3s, shrink back
    /// for 0.3s. It then restores the images and calls onTransitioned, about 1.8s after the start.
    /// </summary>
    public void ConsumeTransition(Action onTransitioned)
    {
        overlayImage.gameObject.SetActive(true);
        backgroundImage.gameObject.SetActive(true);

        // The overlay's original type is saved and later given back to both images, so the
        // background ends up with the overlay's type.
        Image.Type defaultType = overlayImage.type;

        overlayImage.type = Image.Type.Filled;
        backgroundImage.type = Image.Type.Filled;

        TweenTGManager.Instance.StartTween(0.2f, (float f) =>
            {
                transform.localScale = EasingUtility.Interpolate(1, 1.14f, f, Easing.Mode.SineInOut) * Vector3.one;
            }, 
            () =>
            {
                TweenTGManager.Instance.StartTween(1.3f, (float f) =>
                {
                    // The fill runs linearly from 1 to 0, and the background copies the overlay's
                    // value each frame so the two drain together.
                    overlayImage.fillAmount = EasingUtility.Interpolate(1, 0, f, Easing.Mode.Linear);
                    backgroundImage.fillAmount = overlayImage.fillAmount;
                }, () =>
                {
                    TweenTGManager.Instance.StartTween(0.3f, (float f) =>
                    {
                        transform.localScale = EasingUtility.Interpolate(1.14f, 1, f, Easing.Mode.SineInOut) * Vector3.one;
                    },
                    () =>
                    {
                        overlayImage.fillAmount = 1;
                        backgroundImage.fillAmount = 1;
                        overlayImage.type = defaultType;
                        backgroundImage.type = defaultType;
                        onTransitioned();
                    });
                });
            }
        );
    }

    /// <summary>
    /// This image is created on the first action card and reused after that; it is a child of
    /// backgroundImage, so hiding the background hides it too.
    /// </summary>
    private Image actionImage;

    private void SetupActionImage()
    {
        if (actionImage == null)
        {
            GameObject childObject = new GameObject("ActionImage");
            childObject.transform.SetParent(backgroundImage.transform, false);

            actionImage = childObject.AddComponent<Image>();

            actionImage.preserveAspect = true;

            actionImage.transform.localScale = Vector3.one * 1.2f;
            (actionImage.transform as RectTransform).anchoredPosition = Vector2.one * 0.5f;

            // After centring, the image is moved 20 units down inside the card background.
            Vector3 newPos = (actionImage.transform.localPosition) + new Vector3(0, -20, 0);
            actionImage.transform.localPosition = newPos;
        }
    }

    /// <summary>
    /// This is the card count seen at the last redraw; a lower count later means a card was used.
    /// </summary>
    public int lastCount;

    /// <summary>
    /// SetCard draws the slot for this card and rider; a null card or a count of zero or less
    /// empties the slot.
    /// </summary>
    public void SetCard(Card card, RiderStats riderStats)
    {
        // This closure does the actual redraw, so it can run at once or as the callback at the end
        // of ConsumeTransition.
        Action SetImages = () =>
        {
            activeRider = riderStats;

            bool nonEquippedConsumable = false;

            if (card != null)
            {
               CardConsumable consumableCard = card as CardConsumable;

               if (consumableCard != null)
               {
                   // A consumable that cannot be equipped is treated as empty unless it is the
                   // card already in this slot.
                   nonEquippedConsumable = !consumableCard.IsEquippable() && activeCard != card;
               }  
            }

            if (card == null || nonEquippedConsumable || card.count <= 0)
            {
                lastCount = 0;
                activeCard = null;

                backgroundImage.gameObject.SetActive(false);
                overlayImage.gameObject.SetActive(false);

                cornerText.text = String.Empty;

                staticSymbol.SetActive(cardType == CardType.staticAction);
                tempSymbol.SetActive(cardType == CardType.tempAction);
            }
            else
            {
               // A new card or a lower count bounces the button. For example, lastCount 3 and a
               // count of 2 for the same card gives a bounce, which also plays after a consume
               // animation.
               if (activeCard != card || lastCount > card.count)
               {
                    BigBounce();
               }

               lastCount = card.count;

               activeCard = card;

               overlayImage.gameObject.SetActive(true);
               backgroundImage.gameObject.SetActive(true);

               staticSymbol.SetActive(false);
               tempSymbol.SetActive(false);

               // The branch is chosen by the getType string, which the card element classes return
               // as "CardAction" or "CardConsumable".
               if (card.getType == "CardAction")
               {
                   CardAction cardAction = (CardAction)card;

                   SetupActionImage();

                   // Missing action art hides the action image rather than showing an empty
                   // sprite.
                   Sprite actionSprite = AssetBundleManager.Instance.GetSpriteAsset("ActionCards/" + card.baseGraphic);
                   if (actionSprite != null)
                   {
                       actionImage.gameObject.SetActive(true);
                       actionImage.sprite = actionSprite;
                   }
                   else
                   {
                       actionImage.gameObject.SetActive(false);
                   }

                   // Any action type other than COMPOSURE or BALANCE gets the strength overlay.
                   overlayImage.sprite = cardAction.type == ActionType.COMPOSURE ? composureCardOverlay : cardAction.type == ActionType.BALANCE ? balanceCardOverlay : strengthCardOverlay;
                   cornerText.text = cardAction.primaryStatModifier.ToString();
               } 
               else if (card.getType == "CardConsumable") 
               {
                   cornerText.text = String.Empty;

                   CardConsumable consumableCard = (CardConsumable)card;

                   // Any consumable type other than ANTISPUR or SPUR, UNDEFINED included, gets the
                   // heal thumbnail.
                   overlayImage.sprite = consumableCard.type == ConsumableType.ANTISPUR ? antiSpurCardThumb : consumableCard.type == ConsumableType.SPUR ? spurCardThumb : healCardThumb;
               }
            }
        };

        // This test uses the previous rider, because SetImages updates activeRider only later. For
        // example, slot card A with lastCount 2 and SetCard(A with count 1) for the same rider
        // plays the consume animation. A different rider redraws at once.
        if (activeRider == riderStats && ((activeCard != null && card == null) || (activeCard != null && card == activeCard && lastCount > card.count)))
        {
            Debug.Log("Consume card! " + cardSlot + " " + activeCard.playfabID);
            ConsumeTransition(SetImages);
        }
        else
        {
            SetImages();
        }
    }


}
