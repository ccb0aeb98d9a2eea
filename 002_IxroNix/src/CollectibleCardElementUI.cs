/*
 * Shows a collectible card in the card view: the base class fills the shared fields, then the
 * card's style picks the layout. The allartwork style puts the full art in the background and
 * hides every other layer. The basicrider and basicbull styles build the card from the set's
 * background, frame and base art plus a flag and two text lines, taking all sprites from
 * AssetBundleManager. Any other style keeps what the base class set. After the layout, the name
 * colour, the set number and a forced rebuild of the static image and text components are applied,
 * which requires those fields to hold UIStaticImage and UIStaticText components.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class CollectibleCardElementUI : CardElementUI 
{
	public Image flagImage;

	public CardCollectible CardCollectable;

	public Text numberText;

	public override string getType
	{
		get 
		{
			return "CardCollectible";
		}
	}

	public override void SetCardData(Card data, bool showPrice)
	{
		base.SetCardData(data, showPrice);

		// The cast throws InvalidCastException if the card passed in is not a CardCollectible.
		CardCollectible cardCollectible = (CardCollectible)data;

		CardCollectable = cardCollectible;

		if (cardCollectible.style == CardCollectible.CollectibleCardStyle.allartwork)
		{
			// In this style baseGraphic is the file name of the full card art inside the set's
			// folder.
			background.sprite = AssetBundleManager.Instance.GetSpriteAsset("CollectibleCards/" + cardCollectible.setName + "/" +  cardCollectible.baseGraphic);
			baseGraphic.gameObject.SetActive(false);
			frame.gameObject.SetActive(false);
			flagImage.gameObject.SetActive(false);
			flavorText.gameObject.SetActive(false);
			displayText.gameObject.SetActive(false);
		}
		else if (cardCollectible.style == CardCollectible.CollectibleCardStyle.basicrider || cardCollectible.style == CardCollectible.CollectibleCardStyle.basicbull)
		{
			background.sprite = AssetBundleManager.Instance.GetSpriteAsset("CollectibleCards/" + cardCollectible.setName + "/" + "Card_" + cardCollectible.setName + "_Bkg");
			frame.sprite = AssetBundleManager.Instance.GetSpriteAsset("CollectibleCards/" + cardCollectible.setName + "/" + "Card_" + cardCollectible.setName + "_Frame");
			baseGraphic.sprite = AssetBundleManager.Instance.GetSpriteAsset("CollectibleCards/" + cardCollectible.setName + "/" + cardCollectible.baseGraphic);

			baseGraphic.gameObject.SetActive(true);
			frame.gameObject.SetActive(true);
			flavorText.gameObject.SetActive(true);
			displayText.gameObject.SetActive(true);
			flagImage.gameObject.SetActive(true);

			displayText.text = cardCollectible.name.ToUpper();
			// Riders show "country, region" and bulls show their stable.
			flavorText.text = cardCollectible.style == CardCollectible.CollectibleCardStyle.basicrider ? cardCollectible.country + ", " + cardCollectible.region : cardCollectible.stable;
			// The flag sprite is looked up by the country value, so riders and bulls both need it
			// set.
			flagImage.sprite = AssetBundleManager.Instance.GetSpriteAsset("Flags/" + "Flag_" + cardCollectible.country);
		}

        // A count of zero or less means the card is not owned, so its name is greyed.
        displayText.color = data.count > 0 ? Color.white : Color.grey;

		// A setNumber of 0 hides the counter; setNumber 3, for example, shows "3/5".
		if (CardCollectable.setNumber != 0)
		{
			this.numberText.text = CardCollectable.setNumber.ToString() + "/5";
			this.numberText.gameObject.SetActive(true);
		}
		else
		{
			this.numberText.gameObject.SetActive(false);
		}
        
		((UIStaticImage)frame).ForceRebuild = true;
		((UIStaticImage)baseGraphic).ForceRebuild = true;
		((UIStaticImage)flagImage).ForceRebuild = true;
		((UIStaticText)flavorText).ForceRebuild = true;
		((UIStaticText)displayText).ForceRebuild = true;
	}
}
