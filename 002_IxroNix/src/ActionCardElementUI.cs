/*
 * Fills a card display for an action card. After the base setup it casts the card to CardAction,
 * writes the modifier as "+N", and shows one type label with a colour for that type. It also picks
 * the frame sprite by type and static flag, loads an optional base graphic and writes the
 * remaining-copies count. Cards with a count of zero or less are drawn in grey. Because of the
 * cast, SetCardData must only receive CardAction instances.
 */
using UnityEngine;
using UnityEngine.UI;


public class ActionCardElementUI : CardElementUI
{
    public override string getType { get { return "CardAction"; } }
    public CardAction cardAction;
    public Text actionModifierText;
    public Image staticIdentifier;
    public Image nonStaticIdentifier;
    public GameObject balanceTypeElement;
    public GameObject composureTypeElement;
    public GameObject strengthTypeElement;
    public Sprite balanceFrameSprite;
    public Sprite balanceFrameSpriteStatic;
    public Sprite strengthFrameSprite;
    public Sprite strengthFrameSpriteStatic;
    public Sprite composureFrameSprite;
    public Sprite composureFrameSpriteStatic;
    public Color balanceColor;
    public Color strengthColor;
    public Color composureColor;

    /// <summary>
    /// Sets up card definition for display.
    /// </summary>
    public override void SetCardData(Card data, bool showPrice)
    {
        base.SetCardData(data, showPrice);
        CardAction card = (CardAction)data;
        cardAction = card;
        actionModifierText.text = "+" + card.primaryStatModifier.ToString();
        actionModifierText.color = data.count > 0 ? Color.white : Color.grey;

        SetupTypeColors(card);

        // Exactly one of the two identifiers is active, matching the nonStatic flag.
        staticIdentifier.gameObject.SetActive(!card.nonStatic);
        nonStaticIdentifier.gameObject.SetActive(card.nonStatic);
        SetupFrame(card);

        Sprite s = SingletonBehaviour<AssetBundleManager>.Instance.GetSpriteAsset("ActionCards/" + data.baseGraphic);
        // If the asset lookup returns null, the sprite set by the base setup is kept.
        if (s != null)
        {
            baseGraphic.sprite = s;
        }

        // A single copy shows no count. Otherwise it shows count minus equippedCards, e.g. count 3
        // with 2 equipped shows "X 1".
        if (data.count > 1)
        {
            copiesText.text = $"<color=#949494ff>X </color><size=54>{(data.count - card.equippedCards).ToString()}</size> ";
        }
        else
        {
            copiesText.text = string.Empty;
        }
    }
    private void SetupFrame(CardAction card)
    {
        // Any type other than BALANCE or COMPOSURE falls through to the strength frames.
        if (card.type == ActionType.BALANCE)
        {
            frame.sprite = card.nonStatic ? balanceFrameSprite : balanceFrameSpriteStatic;
        }
        else if (card.type == ActionType.COMPOSURE)
        {
            frame.sprite = card.nonStatic ? composureFrameSprite : composureFrameSpriteStatic;
        }
        else
        {
            frame.sprite = card.nonStatic ? strengthFrameSprite : strengthFrameSpriteStatic;
        }
    }

    private void SetupTypeColors(CardAction card)
    {
        balanceTypeElement.SetActive(card.type == ActionType.BALANCE);
        composureTypeElement.SetActive(card.type == ActionType.COMPOSURE);
        strengthTypeElement.SetActive(card.type == ActionType.STRENGTH);
        // The zero-count grey is darker for non-static cards (0.3) than for static ones (0.5).
        // Static cards that have copies use plain white instead of the type colour.
        var zeroCountColor = card.nonStatic ? new Color(0.3f, 0.3f, 0.3f, 1f) : new Color(0.5f, 0.5f, 0.5f);

        balanceTypeElement.GetComponent<Text>().color = card.count <= 0 ? zeroCountColor : (card.nonStatic ? balanceColor : Color.white);
        composureTypeElement.GetComponent<Text>().color = card.count <= 0 ? zeroCountColor : (card.nonStatic ? composureColor : Color.white);
        strengthTypeElement.GetComponent<Text>().color = card.count <= 0 ? zeroCountColor : (card.nonStatic ? strengthColor : Color.white);

    }
}
