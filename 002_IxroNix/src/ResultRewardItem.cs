/*
 * Displays one reward on a results screen: prize money, a booster pack, a card built from item
 * data, or just the item's name as text. SetData or SetAsPrizeMoney records shownType, and
 * MoveIntoPosition uses it to pick the scale. MoveIntoPosition then starts an endless drift
 * coroutine, which MoveOut stops before tweening the item back to the centre at zero scale. The
 * expected call order is therefore set data, move in, then move out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using IxroNix;

public class ResultRewardItem : MonoBehaviour
{
    private enum CardTypes
    {
        Action,
        Consumable,
        Collectible,
        NotValidCard,
    }

    private enum ShownType
    {
        Coin,
        Card,
        Booster,
        Fallback,
    }

	[SerializeField]
	private RectTransform coinObject;
	[SerializeField]
	private Text coinText;

	[SerializeField]
	private RectTransform fallbackObject;
    [SerializeField]
    private RectTransform boosterObject;
	[SerializeField]
	private Text fallbackText;

    [SerializeField]
    private ActionCardElementUI actionCardPrefab;
	[SerializeField]
	private ConsumableCardElementUI consumableCardPrefab;
	[SerializeField]
	private CollectibleCardElementUI collectibleCardPrefab;
	[SerializeField]
	private CardElementUI cardPackPrefab;

	/// <summary>
	/// Used only when a card is shown; other reward kinds settle at full scale.
	/// </summary>
	[SerializeField]
	private float cardScale = 0.5f;
	[SerializeField]
	private float showTime = 0.3f;
	/// <summary>
	/// Horizontal distance between neighbouring item centres.
	/// </summary>
	[SerializeField]
	private float spacePerItem = 400;
	[SerializeField]
	private Easing.Mode showEasing = Easing.Mode.InOutBack;

	/// <summary>
	/// Largest drift away from the settled position, on each axis.
	/// </summary>
	[SerializeField]
	private float noiseMovementMargin = 30;
	[SerializeField]
	private float noiseMoveTime = 2f;

	/// <summary>
	/// Lets MoveOut stop the drift. It is null before MoveIntoPosition finishes and after MoveOut.
	/// </summary>
	private Coroutine noiseCoroutine;

	private ShownType shownType;

    public void SetData(string itemClass, string displayName, string description, JSONObject customData)
	{
		coinObject.gameObject.SetActive (false);
		fallbackObject.gameObject.SetActive (false);
        boosterObject.gameObject.SetActive(false);
		
		// Matching is a case-insensitive substring test, so a class such as "Items.BoosterPack" is
		// lowercased and then matched on "boosterpack".
		string lowerItemClass = itemClass.ToLowerInvariant();

        //create card object based on item class
        if (lowerItemClass.Contains("boosterpack"))
        {
            boosterObject.gameObject.SetActive(true);
            shownType = ShownType.Booster;
        }
        else
        {
            CardTypes resultType;
            // The card is null whenever the result type is NotValidCard, and the switch then takes
            // the fallback branch.
            Card card = ConstructCardFromData(lowerItemClass, displayName, description, customData, out resultType);
            switch (resultType)
            {
                case CardTypes.Action:
                    CardElementUI instanceAction = GameObject.Instantiate(actionCardPrefab);
                    instanceAction.enableGrayScale = false;
                    instanceAction.SetCardData(card, false);
                    SetupCardRect(instanceAction.transform as RectTransform);
                    shownType = ShownType.Card;
                    break;
                case CardTypes.Consumable:
                    CardElementUI instanceConsumable = GameObject.Instantiate(consumableCardPrefab);
                    instanceConsumable.enableGrayScale = false;
                    instanceConsumable.SetCardData(card, false);
                    SetupCardRect(instanceConsumable.transform as RectTransform);
                    shownType = ShownType.Card;
                    break;
                case CardTypes.Collectible:
                    CardElementUI instanceCollectible = GameObject.Instantiate(collectibleCardPrefab);
                    instanceCollectible.enableGrayScale = false;
                    instanceCollectible.SetCardData(card, false);
                    SetupCardRect(instanceCollectible.transform as RectTransform);
                    shownType = ShownType.Card;
                    break;
                // Covers unknown item classes as well as cards whose Populate threw.
                case CardTypes.NotValidCard:
                default:
                    Debug.LogFormat("Item not a valid card. Do fallback display.");
                    //fallback display, just show item name as text
                    fallbackObject.gameObject.SetActive(true);
                    fallbackText.text = displayName;
                    shownType = ShownType.Fallback;
                    break;
            }

        }
    }

    private void SetupCardRect(RectTransform cardRect)
    {
        if (cardRect == null)
            return;
        
        // The parent change is followed by a reset of scale, anchors and position, so the card
        // sits centred at unit local scale inside this item.
        cardRect.SetParent(transform);
        cardRect.localScale = Vector3.one;
        cardRect.anchorMin = new Vector2(0.5f, 0.5f);
        cardRect.anchorMax = new Vector2(0.5f, 0.5f);
        cardRect.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// The checks run in order (action, then consumable, then collectible), so a class containing
    /// more than one of these words takes the first match. Any exception is logged and reported as
    /// NotValidCard with a null card.
    /// </summary>
    private Card ConstructCardFromData(string itemClass, string displayName, string description, JSONObject customData, out CardTypes cardType)
    {
        try
        {
            if (itemClass.Contains("action"))
            {
                CardAction card = new CardAction();
                card.name = displayName;
                card.description = description;
                card.Populate(customData);

                cardType = CardTypes.Action;
                return card;
            }
            else if (itemClass.Contains("consumable"))
            {
                CardConsumable card = new CardConsumable();
                card.name = displayName;
                card.description = description;
                card.Populate(customData);

                cardType = CardTypes.Consumable;
                return card;
            }
            else if (itemClass.Contains("collectible"))
            {
                CardCollectible card = new CardCollectible();
                card.name = displayName;
                card.description = description;
                card.Populate(customData);

                cardType = CardTypes.Collectible;
                return card;
            }
            else
            {
                cardType = CardTypes.NotValidCard;
                return null;
            }
        }
        catch(Exception e)
        {
            Debug.LogErrorFormat("Failed to construct card from data: {0} {1} {2}", e.Message, e.Source, e.Data);
            cardType = CardTypes.NotValidCard;
            return null;
        }
    }
		
	public void SetAsPrizeMoney(int count)
	{
		shownType = ShownType.Coin;
		coinObject.gameObject.SetActive (true);
		fallbackObject.gameObject.SetActive (false);
        boosterObject.gameObject.SetActive(false);

		// N0 adds group separators and drops decimals, so 12500 becomes "12,500 PRIZE MONEY" in a
		// culture that groups digits with commas.
		coinText.text = string.Format ("{0:N0} PRIZE MONEY", count);
	}

	public IEnumerator MoveIntoPosition(int index, int count)
	{
		// The row is centred on zero. With count 3 and spacing 400, totalWidth is 800 and
		// centerOffset is -400, so indices 0, 1 and 2 land at -400, 0 and 400. A count of 1 puts
		// the item at 0.
		float totalWidth = (count - 1) * spacePerItem;
		float centerOffset = totalWidth * -0.5f;
		Vector2 targetPos = new Vector2 (centerOffset + index * spacePerItem, 0);
		Vector3 targetScale = shownType == ShownType.Card ? new Vector3 (cardScale, cardScale, cardScale) : Vector3.one;
		RectTransform rectTrans = transform as RectTransform;
		int posTweenId = TweenTG.Tween (rectTrans, RectTransformVector2.AnchoredPosition, Vector2.zero, targetPos, -showTime, showEasing);
		// Both tweens start together from zero. Waiting on each in turn means the code continues
		// only after both have finished.
		int scaleTweenId = TweenTG.Tween (rectTrans, TransformVector3.Scale, Vector2.zero, targetScale, -showTime, showEasing);

		yield return new WaitForTween (posTweenId);
		yield return new WaitForTween (scaleTweenId);

		AudioManager.Instance.PlayPiece (AudioManager.UI.RewardItemAppear);

		// The drift starts only after the item has arrived, so its settled position becomes the
		// drift centre.
		noiseCoroutine = StartCoroutine(DoNoiseMovement());
	}

	public IEnumerator MoveOut()
	{
		if (noiseCoroutine != null) {
			StopCoroutine (noiseCoroutine);
			noiseCoroutine = null;
		}

		RectTransform rectTrans = transform as RectTransform;
		int posTweenId = TweenTG.TweenTo (rectTrans, RectTransformVector2.AnchoredPosition, Vector2.zero, -showTime, Easing.Mode.InOutBack);
		int scaleTweenId = TweenTG.TweenTo (rectTrans, TransformVector3.Scale, Vector3.zero, -showTime, Easing.Mode.InOutBack);

		yield return new WaitForTween (posTweenId);
		yield return new WaitForTween (scaleTweenId);
	}

	/// <summary>
	/// Runs until stopped. Each step picks a random point within the margin of the original
	/// position rather than the current one, so the drift never wanders further; with margin 30, x
	/// stays within 30 of the start.
	/// </summary>
	private IEnumerator DoNoiseMovement()
	{
		RectTransform rectTrans = transform as RectTransform;
		Vector2 startPos = rectTrans.anchoredPosition;
		while (true) {
			Vector2 nextPos = startPos;
			nextPos.x += UnityEngine.Random.Range (-noiseMovementMargin, noiseMovementMargin);
			nextPos.y += UnityEngine.Random.Range (-noiseMovementMargin, noiseMovementMargin);
			yield return new WaitForTween (TweenTG.TweenTo (rectTrans, RectTransformVector2.AnchoredPosition, nextPos, -noiseMoveTime, Easing.Mode.SineInOut));
		}
	}
}
