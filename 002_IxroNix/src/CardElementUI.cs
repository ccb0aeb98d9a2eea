/*
 * Shows one card as a clickable UI tile. The tile shows the card's name, description and flavor
 * text, plus either its price or its copy count, and it greys out when the count is zero or below.
 * A click on baseElement's Button goes to OnCardClick or to OnToggledClick, depending on
 * isToggled. The owner decides what a click means and calls ToggleOn or ToggleOff, which lift the
 * tile and animate an outline through TweenTGManager. Each tile clones its grey-scale material
 * once, so changing "_Grayscale" on one card leaves the others alone.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using IxroNix;

public class CardElementUI : MonoBehaviour
{
    /// <summary>
    /// The child that holds the Button; ToggleOn and ToggleOff move this child on the y axis, not
    /// the whole tile.
    /// </summary>
    public RectTransform baseElement;
    private LayoutElement layoutElement;

    //reference to this instance button
    private Button button;

    //togle state of this instance
    public bool isToggled = false;

    //reference of the card, links to globally owned card
    public Card activeCard;

    public bool showCopies = true;

    /// <summary>
    /// Raised on a click while not toggled; if it is null, the click does nothing.
    /// </summary>
    public System.Action<CardElementUI> OnCardClick;
    /// <summary>
    /// Raised on a click while toggled; if it is null, the click does nothing.
    /// </summary>
    public System.Action<CardElementUI> OnToggledClick;

    /// <summary>
    /// When false, clicks are ignored in OnElementClick, but the Button itself stays enabled.
    /// </summary>
    public bool interactable = true;
    /// <summary>
    /// When false, cards with a count of zero or below still draw in full colour and white tint.
    /// </summary>
    public bool enableGrayScale = true;

    public Outline toggleOutline;

    public Image frame;
    public Image background;

    public Text displayText;
    public Text flavorText;
    public Text descriptionText;

    public Image baseGraphic;

    public Text copiesText;

    public GameObject priceObject;
    public Text priceText;

    public Material greyScaleMaterial;

    /// <summary>
    /// Set once the material has been cloned, so that repeated calls keep the same per-tile copy.
    /// </summary>
    private bool initializedGreyScale;

    /// <summary>
    /// Subclasses return a type string that CardSelector compares against "CardAction",
    /// "CardCollectible" and "CardConsumable"; the empty base value matches none of them.
    /// </summary>
    public virtual string getType
    {
        get { return string.Empty; }
    }

    // Use this for initialization
    void Awake()
    {
        // baseElement must carry a Button, or Awake throws before the remaining setup runs.
        button = baseElement.GetComponent<Button>();
        button.onClick.AddListener(OnElementClick);

        layoutElement = GetComponent<LayoutElement>();

        // SetCardData also calls this, so it still works when it runs before Awake, as it does on
        // an object that has never been active.
        InitGreyScale();

        //clear toggle depth from non toggled state
        toggleOutline.effectDistance = Vector2.zero;
        toggleOutline.enabled = false;

        priceObject.SetActive(false);
    }

    public void InitGreyScale()
    {
        if (initializedGreyScale)
        {
            return;
        }
        // The field is replaced by its own copy, so later changes affect this tile only and not
        // the shared asset.
        greyScaleMaterial = new Material(greyScaleMaterial);

        // By default this picks up only Images on active objects at this moment, including the
        // tile's own Image.
        Image[] images = transform.GetComponentsInChildren<Image>();
        for (int i = 0; i < images.Length; i++)
        {
            images[i].material = greyScaleMaterial;
        }
        greyScaleMaterial.SetFloat("_Grayscale", 0);

        initializedGreyScale = true;
    }

    //show the card as toggled (concept alraedy selected)

    public void ToggleOn(System.Action onToggleFinished = null)
    {
        // Starts the bounce together with the lift; both tweens run for 0.2 s.
        SmallBounce();

        isToggled = true;

        toggleOutline.enabled = true;

        TweenTGManager.Instance.StartTween(.2f, (float f) =>
            {

                Vector3 temp = baseElement.localPosition;
                // Sets y to an absolute 0 to 50, not relative to where the element was.
                temp.y = EasingUtility.Interpolate(0f, 50, f, Easing.Mode.SineInOut);
                baseElement.localPosition = temp;

                toggleOutline.effectDistance = Vector2.one * EasingUtility.Interpolate(0f, 10, f, Easing.Mode.SineInOut);
            }, onToggleFinished);
    }

    //show the card as not toggled (remove concept)

    public void ToggleOff()
    {
        // The flag flips at once, so a click during the tween is already routed as an untoggled
        // click.
        isToggled = false;

        TweenTGManager.Instance.StartTween(.2f, (float f) =>
            {
                Vector3 temp = baseElement.localPosition;
                temp.y = EasingUtility.Interpolate(50, 0, f, Easing.Mode.ExpoOut);
                baseElement.localPosition = temp;

                toggleOutline.effectDistance = Vector2.one * EasingUtility.Interpolate(10, 0, f, Easing.Mode.SineInOut);
            }, () =>
            {
                // The outline is switched off only after it has shrunk to zero, so it stays
                // visible while it shrinks.
                toggleOutline.enabled = false;
            });
    }

    public void PlaySelectSound()
    {
    }

    void OnElementClick()
    {
        if (!interactable)
        {
            return;
        }
        if (isToggled)
        {
            if(OnToggledClick != null)
                OnToggledClick(this);
        }
        else
        {
            if(OnCardClick != null)
                OnCardClick(this);
        }
    }

    /// <summary>
    /// Grows to 1.5x in 0.3 s; the shrink back to 1x over 1.5 s is started from the first tween's
    /// completion callback.
    /// </summary>
    protected void BigBounce()
    {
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

    /// <summary>
    /// Scales 1 to 1.14 and back, 0.2 s each way, chained through the completion callback.
    /// </summary>
    protected void SmallBounce()
    {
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

    /// <summary>
    /// Stores the card, fills any text fields that are assigned, then picks price or copies mode
    /// and sets the grey state from data.count.
    /// </summary>
    public virtual void SetCardData(Card data, bool showPrice)
    {
        activeCard = data;

        if (displayText != null)
        {
            displayText.text = data.name;
        }

        if (descriptionText != null)
        {
            descriptionText.text = data.description;
        }

        if (flavorText != null)
        {
            flavorText.text = data.flavorText;
        }


        // Price mode hides the copy count; copiesText, priceObject and priceText must be assigned.
        if (showPrice)
        {
            copiesText.text = string.Empty;
            priceObject.SetActive(true);
            priceText.text = data.prizemoneyPrice.ToString();
        }
        else
        {
            // For example, a count of 3 gives a grey "X" followed by a large "3"; a count of 1, or
            // showCopies set to false, shows nothing.
            if (data.count > 1 && showCopies)
            {
                copiesText.text = " <color=#949494ff>X </color> " + "<size=56>" + data.count.ToString() + "</size> ";
            }
            else
            {
                copiesText.text = string.Empty;
            }
        }

        // Makes sure the per-tile material exists before its properties are set.
        InitGreyScale();

        // A count of zero or below with enableGrayScale set gives grayscale 1 and a grey tint;
        // every other case gives 0 and white.
        if (data.count <= 0)
        {
            if(enableGrayScale)
                greyScaleMaterial.SetFloat("_Grayscale", 1);
            else
                greyScaleMaterial.SetFloat("_Grayscale", 0);
        }
        else
        {
            greyScaleMaterial.SetFloat("_Grayscale", 0);
        }

        if (data.count <= 0)
        {
            if (enableGrayScale)
                greyScaleMaterial.color = Color.grey;
            else
                greyScaleMaterial.color = Color.white;
        }
        else
        {
            greyScaleMaterial.color = Color.white;
        }
    }
}
