/*
 * Shows one CardSet as a tile: its upper-case title, a logo from the asset bundle, an owned/total
 * count and preview cards in non-interactive collectible slots. A click plays a sound and a small
 * bounce, then reports the tile and its set through OnElementSelected. SetData records whether the
 * reward is owned. Refresh compares that stored status with the current one and plays the big
 * cheering bounce only when it changes.
 */
using System.Collections.Generic;
using System;
using IxroNix;
using UnityEngine;
using UnityEngine.UI;
public class CardSetElement : MonoBehaviour
{
    public Text titleText;
    public Image logoImage;
    public Text totalCountText;
    public List<Text> numberObjects;
    public List<CollectibleCardElementUI> cardElements;
    public Button elementButton;
    public CardSet activeSet;
    public Action<CardSetElement, CardSet> OnElementSelected;
    /// <summary>
    /// Reward status seen at the last SetData or Refresh; Refresh compares against it.
    /// </summary>
    bool lastRewardStatus = false;

    private void Awake()
    {
        elementButton.onClick.AddListener(OnClickElement);

        // Preview slots start hidden until SetData decides how many to show; they ignore clicks
        // and hide copy counts.
        for (int i = 0; i < cardElements.Count; i++)
        {
            cardElements[i].gameObject.SetActive(false);
            cardElements[i].interactable = false;
            cardElements[i].showCopies = false;
        }
    }

    void OnClickElement()
    {
        SmallBounce();
        if (OnElementSelected != null)
        {
            OnElementSelected(this, activeSet);
        }
    }

    protected void SmallBounce()
    {
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton, false);
        TweenTGManager.Instance.StartTween(.2f, (float f) =>
        {
            transform.localScale = EasingUtility.Interpolate(1f, 1.14f, f, Easing.Mode.EASE_OUT_SINE) * Vector3.one;

        }, () =>
        {
            TweenTGManager.Instance.StartTween(.2f, (float f) =>
            {
                transform.localScale = EasingUtility.Interpolate(1.14f, 1f, f, Easing.Mode.EASE_OUT_SINE) * Vector3.one;
            });
        });
    }

    protected void BigBounce()
    {
        // Inactive tiles skip both the cheer and the tween.
        if(!gameObject.activeSelf)
        {
            return;
        }
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Effect.Wham_Cheer, false);
        TweenTGManager.Instance.StartTween(.3f, (float f) =>
        {
            transform.localScale = EasingUtility.Interpolate(1f, 1.5f, f, Easing.Mode.ExpoOut) * Vector3.one;
        }, () =>
        {
            TweenTGManager.Instance.StartTween(1.5f, (float f) =>
            {
                transform.localScale = EasingUtility.Interpolate(1.5f, 1f, f, Easing.Mode.OutQuad) * Vector3.one;
            });
        });
    }

    public void Refresh()
    {
        if(activeSet == null)
        {
            return;
        }

        // For example, SetData records false; after the reward is granted, GotReward returns true,
        // so the tile bounces once and stores true.
        if(activeSet.GotReward() != lastRewardStatus)
        {
            lastRewardStatus = activeSet.GotReward();
            BigBounce();
        }
    }

    public void SetData(CardSet data)
    {
        titleText.text = data.name.ToUpper();

        // Loads the path "CollectibleCards/<id>/Cardset_Logo_<id>" built from the set identifier.
        Sprite logoSprite = SingletonBehaviour<AssetBundleManager>.Instance.GetSpriteAsset("CollectibleCards/" + data.setIdentifier + "/" + "Cardset_Logo_" + data.setIdentifier);
        logoImage.sprite = logoSprite;
        List<CardCollectible> cards = data.GetCardsOrdered();

        // Reversed, so the preview slots show the highest setNumber first.
        cards.Reverse();
        int numOwned = 0;

        // Counts every card toward owned; only the first cards fill the preview slots.
        for (int i = 0; i < cards.Count; i++)
        {
            if (i < cardElements.Count)
            {
                cardElements[i].SetCardData(cards[i], false);
            }

            // Counts distinct owned cards; for example, 5 cards with 3 owned shows "3/5".
            numOwned += cards[i].count > 0 ? 1 : 0;
        }

        activeSet = data;

        // Stored here, so a following Refresh bounces only on a later change.
        lastRewardStatus = activeSet.GotReward();

        totalCountText.text = numOwned.ToString() + "/" + cards.Count.ToString();

        // Slots beyond the number of cards are hidden.
        for (int i = 0; i < cardElements.Count; i++)
        {
            cardElements[i].gameObject.SetActive(i < cards.Count);
        }
    }

}
