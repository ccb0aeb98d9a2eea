/*
 * Shows a consumable card: after the base class fills the shared fields, the card's ConsumableType
 * picks the background sprite, the corner icon and which text label is visible. UNDEFINED is drawn
 * as the retry card. In the sprite choice, any type other than ANTISPUR, SPUR or UNDEFINED falls
 * through to the heal art.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class ConsumableCardElementUI : CardElementUI 
{

	public Sprite antiSpurSprite;

	public Sprite healSprite;
	public Sprite spurSprite;
    public Sprite retrySprite;

    public Sprite antiSpurIcon;
	public Sprite healIcon;
	public Sprite spurIcon;
    public Sprite retryIcon;

    public Image cornerIcon;
	public Text antiSpurText;
	public Text spurText;
	public Text healText;

    public Text retryText;

    public CardConsumable cardConsumable;

	public override string getType
	{
		get 
		{
			return "CardConsumable";
		}
	}

	public override void SetCardData(Card data, bool showPrice)
	{
		base.SetCardData(data, showPrice);

		// The cast throws InvalidCastException if the card passed in is not a CardConsumable.
		CardConsumable consumableCard = (CardConsumable)data;

		cardConsumable = consumableCard;

		// The ternary chain is checked in this order: ANTISPUR, SPUR, UNDEFINED (retry), and
		// anything else gets the heal art.
		background.sprite = consumableCard.type == ConsumableType.ANTISPUR ? antiSpurSprite : consumableCard.type == ConsumableType.SPUR ? spurSprite : consumableCard.type == ConsumableType.UNDEFINED ? retrySprite : healSprite;
		cornerIcon.sprite = consumableCard.type == ConsumableType.ANTISPUR ? antiSpurIcon : consumableCard.type == ConsumableType.SPUR ? spurIcon : consumableCard.type == ConsumableType.UNDEFINED ? retryIcon : healIcon;

		// Every type-specific label gets the same description, and the SetActive calls below show
		// only the one for this type. retryText keeps whatever text it already has.
		antiSpurText.text = data.description;
		spurText.text = data.description;
		healText.text = data.description;

		// At most one label is active; a type outside these four leaves all of them hidden.
		antiSpurText.gameObject.SetActive(consumableCard.type == ConsumableType.ANTISPUR);
		spurText.gameObject.SetActive(consumableCard.type == ConsumableType.SPUR);
		healText.gameObject.SetActive(consumableCard.type == ConsumableType.HEAL);
        retryText.gameObject.SetActive(consumableCard.type == ConsumableType.UNDEFINED);
    }
}
