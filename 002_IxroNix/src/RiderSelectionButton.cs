/*
 * Drives one rider slot in a stable selection list. SetRiderStats stores the rider and picks the
 * background, frame, lock image and grayscale from its owned and selected flags. Highlight and
 * UnHighlight swap sprites for focus, and both read the stats kept by the last SetRiderStats call.
 */
using UnityEngine;
using UnityEngine.UI;

public class RiderSelectionButton : StableSelectionButton {
    public Image backgroundImage;
    public Image frameImage;

    public Sprite activeBackground;
    public Sprite lockedBackground;
    public Sprite idelBackground;

    public Sprite activeFrame;
    public Sprite lockedFrame;
    public Sprite selectedFrame;
    public Sprite idelFrame;

    public Image riderThumbnail;

    private Material thumbnailMaterial;

    public Image lockedImage;
    public Text priceText;

    private bool owned = false;
    private bool selected = false;

    private RiderStats activeRider;

    /// <summary>
    /// Reapplies the stored rider, so a bounce fires if its owned or selected state changed since
    /// the last call.
    /// </summary>
    public void RefreshStats() {
        SetRiderStats(activeRider);
    }

    public override void Highlight() {
        base.Highlight();
        backgroundImage.sprite = activeBackground;
        if (activeRider.owned && activeRider.isSelectedRider) {
            frameImage.sprite = selectedFrame;
        } else {
            frameImage.sprite = activeFrame;
        }
    }

    public override void UnHighlight() {
        base.UnHighlight();

        if (activeRider.owned) {
            backgroundImage.sprite = idelBackground;
            if (activeRider.isSelectedRider) {
                frameImage.sprite = selectedFrame;
            } else {
                frameImage.sprite = idelFrame;
            }
        } else {
            backgroundImage.sprite = lockedBackground;
            frameImage.sprite = lockedFrame;
        }
    }

    public void SetRiderStats(RiderStats stats) {
        activeRider = stats;
        // Bounces when ownership differs from the cached value, or when the rider has just become
        // the selected one; losing the selection does not bounce.
        if (owned != stats.isAthleteOwned() || (selected != stats.isSelectedRider && stats.isSelectedRider)) {
            BigBounce();
        }
        selected = stats.isSelectedRider;
        owned = stats.owned;
        // A copy of the material keeps the grayscale change from reaching other images that share
        // the original.
        thumbnailMaterial = new Material(riderThumbnail.material);
        riderThumbnail.material = thumbnailMaterial;
        riderStats = stats;
        riderThumbnail.sprite = SingletonBehaviour<AssetBundleManager>.Instance.GetSpriteAsset("RiderThumbnails/Thumbnail_" + stats.graphicAssetName);

        // Owned and selected gives activeBackground, owned only gives idelBackground, and not
        // owned gives lockedBackground.
        backgroundImage.sprite = stats.owned ? (stats.isSelectedRider ? activeBackground : idelBackground) : lockedBackground;

        if (stats.owned) {
            if (stats.isSelectedRider) {
                frameImage.sprite = selectedFrame;
            } else {
                frameImage.sprite = idelFrame;
            }
        } else {
            frameImage.sprite = lockedFrame;
        }

        lockedImage.gameObject.SetActive(!stats.owned);
        // Unowned riders render fully gray (1) and owned ones in color (0).
        thumbnailMaterial.SetFloat("_Grayscale", stats.owned ? 0f : 1f);
        priceText.gameObject.SetActive(false);
        if (stats.unlocked) {
            priceText.text = " " + stats.prizemoneyPrice.ToString();
        }
    }
}
