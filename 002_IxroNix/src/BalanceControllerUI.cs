/*
 * Drives the balance-input indicator: highlight wedges on the on-screen joystick and at the centre
 * point toward Direction, snapped to one of eight sectors. Setup borrows the joystick images from
 * the ingame UI's input and prepares the centre images before the base setup. UIStart resets
 * everything to the incorrect colours. UIProgress sets a player-progress ring and blends wedge
 * size and colour by internal progress. Win and fail each run a fade sequence on the shared
 * tweenGroup, then call UIFinished.
 */
using System.Collections;
using IxroNix;
using UnityEngine;
using UnityEngine.UI;

public class BalanceControllerUI : GameplayControllerUI
{
	/// <summary>
	/// Eight sectors make SECTOR_ANGLE 45 degrees, which is also the base width of a highlight
	/// wedge.
	/// </summary>
	private const float SECTOR_DIVISIONS = 8f;
	private const float SECTOR_ANGLE = 360f / SECTOR_DIVISIONS;

	[SerializeField]
	[Header("Components")]
	private ImageElementUI centerHighlight;
	[SerializeField]
	private ImageElementUI centerHighlightProgress;
	[SerializeField]
	private ImageElementUI centerHighlightBGProgress;
	[SerializeField]
	private ImageElementUI centerHighlightFinish;
	[SerializeField]
	private ImageElementUI centerHighlightShadow;
	[SerializeField]
	private Transform centerArrowContainer;

	[SerializeField]
	private AnimationCurve highlightSizeCurve;
	[SerializeField]
	private AnimationCurve highlightColorCurve;

	private ImageElementUI joyHighlight;
	private ImageElementUI joyHighlightFlash;
	private ImageElementUI joyHighlightArrow;
	private CanvasGroupElementUI joyArrowContainer;

	[SerializeField]
	[Header("Animations")]
	private float highlightSizeMod = 1f;

	public Vector2 Direction { get; set; }
    
    /// <summary>
    /// The joystick images belong to the input UI rather than this controller, so they are filled
    /// here instead of serialized. UISetDefaultState and UIStart dereference them, so Setup must
    /// run first.
    /// </summary>
    public override void Setup(IngameUI ui)
	{
		joyHighlight = ui.Input.JoyHighlight;
		joyHighlightFlash = ui.Input.JoyHighlightFlash;
		joyHighlightArrow = ui.Input.JoyHighlightArrow;
		joyArrowContainer = ui.Input.JoyArrowContainer;

		centerHighlight.Setup();
		centerHighlightProgress.Setup();
		centerHighlightBGProgress.Setup();
		centerHighlightShadow.Setup();
		centerHighlightFinish.Setup();

		base.Setup(ui);
    }

	protected override void UISetDefaultState()
	{
		base.UISetDefaultState();

		joyHighlight.GameObject.SetActive(false);
		joyHighlightFlash.GameObject.SetActive(false);
		joyArrowContainer.GameObject.SetActive(false);
	}

	public override void UIStart()
	{
		rootCanvasGroup.GameObject.SetActive(true);
        rootCanvasGroup.Group.alpha = 1f;

        centerHighlight.GameObject.SetActive(true);
		centerHighlight.Image.color = colorIncorrect;
		centerHighlightShadow.Image.color = colorShadowIncorrect;

		joyHighlight.GameObject.SetActive(true);
		joyHighlight.Image.color = colorIncorrect;
		joyHighlightArrow.Image.color = colorShadowIncorrect;
		joyHighlightFlash.GameObject.SetActive(false);
		joyArrowContainer.GameObject.SetActive(true);

		centerHighlightFinish.GameObject.SetActive(false);
		centerHighlightProgress.GameObject.SetActive(true);
		centerHighlightProgress.Image.fillAmount = 0f;
		centerHighlightBGProgress.Image.fillAmount = 1f;

		// Both wedges start exactly one sector wide, pointing at the sector that contains
		// Direction.
		SetHighlight(joyHighlight, Direction, SECTOR_ANGLE);
		SetHighlight(centerHighlight, Direction, SECTOR_ANGLE);
		SetRotation(centerArrowContainer, Direction);
		SetRotation(joyArrowContainer.Transform, Direction);
	}

	public override void UIProgress(float playerProgress, float internalProgress)
    {
        // The progress image covers playerProgress of the circle, and its background gets the
        // remaining angle from the opposite sector. For example, 0.25 gives a 90° wedge and a 270°
        // background.
        SetHighlight(centerHighlightProgress,centerHighlightBGProgress, Direction, 360f * playerProgress);
        SetFill(internalProgress);
    }

    public override void UICompleteWin()
	{
        // Stopping the shared group first clears running tweens, so the wait below only covers the
        // completion tweens.
        tweenGroup.Stop();

        // Unity cannot start a coroutine on an inactive GameObject, so when this object is
        // inactive the sequence and its UIFinished call are skipped.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(DoCompletionSequence());
        }
    }

    private IEnumerator DoCompletionSequence()
    {
        // The callbacks deactivate the joystick pieces once they have faded. The arrow group's
        // alpha is reset to 1 so it is visible the next time it is activated.
        tweenGroup.Add(TweenTG.Tween(joyHighlight.Image,Channel.alpha, 1f, 0f, -0.2f, Easing.Mode.Linear, delegate () {
            joyHighlight.Image.gameObject.SetActive(false);
        }));
        tweenGroup.Add(TweenTG.Tween(joyArrowContainer.Group, 1f, 0f, -0.2f, Easing.Mode.Linear, delegate () {
            joyArrowContainer.Group.alpha = 1f;
            joyArrowContainer.Group.gameObject.SetActive(false);
        }));

        centerHighlightFinish.GameObject.SetActive(true);
        centerHighlightFinish.Image.color = Color.white;
        centerHighlightShadow.Image.color = Color.white;
        centerHighlight.GameObject.SetActive(false);
        
        tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Group, 1f, 0f, -0.5f, Easing.Mode.Linear));
        // The root grows to 1.2 times its size over the same 0.5 duration as its fade.
        tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Transform, TransformVector3.Scale, Vector3.one, Vector3.one * 1.2f, -0.5f, Easing.Mode.easeInCubic));

        yield return new WaitForTweenGroup(tweenGroup);
        UIFinished();
    }

	public override void UICompleteFailed()
	{
        tweenGroup.Stop();

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(DoFailSequence());
        }
    }

    private IEnumerator DoFailSequence()
    {
        tweenGroup.Add(TweenTG.Tween(joyHighlight.Image, Channel.alpha, 1f, 0f, -0.2f, Easing.Mode.Linear, delegate () {
            joyHighlight.Image.gameObject.SetActive(false);
        }));
        tweenGroup.Add(TweenTG.Tween(joyArrowContainer.Group, 1f, 0f, -0.2f, Easing.Mode.Linear, delegate () {
            joyArrowContainer.Group.alpha = 1f;
            joyArrowContainer.Group.gameObject.SetActive(false);
        }));
        
        tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Group, 1f, 0f, -0.5f, Easing.Mode.Linear));

        yield return new WaitForTweenGroup(tweenGroup);
        UIFinished();
    }

    protected override void SetBlinkElements(float alpha)
    {
        centerHighlight.Image.color = centerHighlight.Image.color.SetAlpha(alpha);
    }

    /// <summary>
    /// The curves turn t into blend factors. A colour value of 0 gives the correct colours and 1
    /// the incorrect ones. A size value of 0 gives a 45° wedge and 1 gives 45° times
    /// highlightSizeMod, so 90° with a mod of 2.
    /// </summary>
    void SetFill(float t)
	{
		float colorBlend = highlightColorCurve.Evaluate(t);
		float sizeBlend = Mathf.Lerp(SECTOR_ANGLE, SECTOR_ANGLE * highlightSizeMod, highlightSizeCurve.Evaluate(t));
		SetHighlight(joyHighlight, Direction, sizeBlend);
		// The flash copies the joystick highlight's fill so both stay the same width.
		joyHighlightFlash.Image.fillAmount = joyHighlight.Image.fillAmount;
		joyHighlightArrow.Image.color = Color.Lerp(colorShadowCorrect, colorShadowIncorrect, colorBlend);
		joyHighlight.Image.color = Color.Lerp(colorCorrect, colorIncorrect, colorBlend);

		SetHighlight(centerHighlight, Direction, sizeBlend);
		centerHighlightShadow.Image.color = Color.Lerp(colorShadowCorrect, colorShadowIncorrect, colorBlend);
		// Only RGB is set here, leaving the centre highlight's alpha to SetBlinkElements.
		centerHighlight.Image.color = centerHighlight.Image.color.SetRGB(Color.Lerp(colorCorrect, colorIncorrect, colorBlend));
	}

	/// <summary>
	/// The background gets the complementary angle and is aimed from the opposite direction, so the
	/// two images split the circle between them.
	/// </summary>
	void SetHighlight(ImageElementUI element, ImageElementUI bg, Vector2 direction, float amountDeg)
	{
		SetHighlight(element, direction, amountDeg);
		SetHighlight(bg, direction * -1f, 360f - amountDeg);
	}

	void SetHighlight(ImageElementUI element, Vector2 direction, float amountDeg)
	{
		// Example: (0,1) gives 90°, floor(90/45)*45 = 90, plus 22.5 gives 112.5, and an amountDeg
		// of 45 adds 22.5 for a rotation of 135° with fillAmount 0.125. Floor sends negative atan2
		// results down a sector, so -10° snaps to -45° before the offsets.
		float dirDeg = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

		// add extra degrees in the direction of the set highlight amount
		dirDeg = Mathf.Floor(dirDeg / SECTOR_ANGLE) * SECTOR_ANGLE + SECTOR_ANGLE * 0.5f + amountDeg * 0.5f;

		element.Image.fillAmount = amountDeg / 360f;
		element.Transform.localRotation = Quaternion.AngleAxis(dirDeg, Vector3.forward);
	}

	/// <summary>
	/// This is the same sector snap without the wedge offset, so (1,0) at 0° rotates to 22.5°.
	/// </summary>
	void SetRotation(Transform t, Vector2 direction)
	{
		float dirDeg = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		dirDeg = Mathf.Floor(dirDeg / SECTOR_ANGLE) * SECTOR_ANGLE + SECTOR_ANGLE * 0.5f;
		t.localRotation = Quaternion.AngleAxis(dirDeg, Vector3.forward);
	}
}
