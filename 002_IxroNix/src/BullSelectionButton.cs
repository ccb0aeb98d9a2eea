/*
 * Thumbnail button for one bull in the stable selection row. SetBullStats stores the stats, picks
 * the background and frame sprites by ownership, and grays out and locks unowned bulls. Highlight
 * switches to the active art, and UnHighlight restores the ownership-based art.
 */
using UnityEngine;
using UnityEngine.UI;

public class BullSelectionButton : StableSelectionButton
{
	public Image backgroundImage;
	public Image frameImage;
	
	public Sprite activeBackground;
	public Sprite lockedBackground;
	public Sprite idelBackground;

	public Sprite activeFrame;
	public Sprite lockedFrame;
	public Sprite selectedFrame;
	public Sprite idelFrame;

	public Image bullThumbnail;
	public Image lockedImage;
	public Text priceText;

	bool owned;
	Material thumbnailMaterial;

	public void RefreshStats()
	{
		// Re-applies the stored bullStats, so SetBullStats must have been called once before this.
		SetBullStats(bullStats);
	}

	public void SetBullStats(BullStats stats)
	{
		bullStats = stats;

		// Compares against the previous call's ownership, so BigBounce plays when a bull's
		// ownership changes between calls. owned starts false, so an owned bull also bounces on
		// its first call.
		if (owned != stats.isAthleteOwned())
			BigBounce();
		owned = stats.isAthleteOwned();

		// Each call copies the image's current material and assigns the copy, so the grayscale
		// setting below affects only this button.
		thumbnailMaterial = new Material(bullThumbnail.material);
		bullThumbnail.material = thumbnailMaterial;
		bullThumbnail.sprite = AssetBundleManager.Instance.GetSpriteAsset("BullThumbnails/Thumbnail_" + stats.graphicAssetName);
		if (bullStats.isAthleteOwned())
		{
			backgroundImage.sprite = idelBackground;
			frameImage.sprite = idelFrame;
		}
		else
		{
			backgroundImage.sprite = lockedBackground;
			frameImage.sprite = lockedFrame;
		}
		lockedImage.gameObject.SetActive(!owned);
		// An owned thumbnail gets 0, meaning full color. A locked one gets 1, meaning fully gray.
		thumbnailMaterial.SetFloat("_Grayscale", owned ? 0f : 1f);
		priceText.gameObject.SetActive(false);
		
	}


	public override void Highlight()
	{
		base.Highlight();
		
		backgroundImage.sprite = activeBackground;
		frameImage.sprite = activeFrame;
	}

	public override void UnHighlight()
	{
		base.UnHighlight();
		// Restores the same sprites that SetBullStats picks for the current ownership.
		if (bullStats.isAthleteOwned())
		{
			backgroundImage.sprite = idelBackground;
			frameImage.sprite = idelFrame;
		}
		else
		{
			backgroundImage.sprite = lockedBackground;
			frameImage.sprite = lockedFrame;
		}
	}
}
