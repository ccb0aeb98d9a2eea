/*
 * Abstract base for a minigame's on-screen controller. Setup prepares the root canvas group and a
 * tween group and hides the UI. Subclasses supply the start, progress, win and fail visuals, and
 * DisableHighlight routes a DisableMode to an instant reset or to the win or fail visual. While
 * highlighted, a coroutine blinks the root's alpha as the time left, fed through UITimeLeft, nears
 * zero.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public abstract class GameplayControllerUI : MonoBehaviour
{
    public enum DisableMode
    {
        NONE,
        INSTANT,
        WIN,
        LOSE
    }

    protected const float BLINK_MIN_INTERVAL = 0.05f;
    protected const float BLINK_MAX_INTERVAL = 0.2f;

    [SerializeField] protected CanvasGroupElementUI rootCanvasGroup;


    [Header("Colors")]
    [SerializeField] protected Color colorIncorrect;
    [SerializeField] protected Color colorCorrect;

    [SerializeField] protected Color colorShadowIncorrect;
    [SerializeField] protected Color colorShadowCorrect;

    protected TweenTGGroup tweenGroup;
    /// <summary>
    /// Starts at 0, inside the blink window, so the routine blinks until UITimeLeft supplies a
    /// value; a negative value holds full alpha.
    /// </summary>
    protected float timeLeft;

    private Coroutine timeLeftRoutine;

    public abstract void UIStart();

    public abstract void UIProgress(float playerProgress, float internalProgress);

    public abstract void UICompleteWin();

    public abstract void UICompleteFailed();

    public virtual void Setup(IngameUI ui)
    {
        rootCanvasGroup.Setup();
        tweenGroup = new TweenTGGroup();
        UISetDefaultState();
    }

    protected virtual float BlinkTimeThreshold { get { return 0.5f; } }

    /// <summary>
    /// Hides the root and restores alpha 1 and unit scale, undoing any blink.
    /// </summary>
    protected virtual void UISetDefaultState()
    {
        rootCanvasGroup.GameObject.SetActive(false);

        rootCanvasGroup.Group.alpha = 1f;
        rootCanvasGroup.Transform.localScale = Vector3.one;
    }

    public virtual void UITimeLeft(float time)
    {
        timeLeft = time;
    }

    /// <summary>
    /// Stops the blink coroutine and restores full alpha before the default state hides the root.
    /// </summary>
    protected virtual void UIFinished()
    {
        if(timeLeftRoutine != null)
        {
            StopCoroutine(timeLeftRoutine);
            SetBlinkElements(1f);
            timeLeftRoutine = null;
        }

        UISetDefaultState();
    }

    /// <summary>
    /// Setup must have run first, since tweenGroup is only created there.
    /// </summary>
    public virtual bool IsBusy()
    {
        return tweenGroup.IsValid();
    }

    public virtual void EnableHighlight()
    {
        if (gameObject.active)
        {
            timeLeftRoutine = StartCoroutine(DoTimeLeftRoutine());
        }
    }

    public void DisableHighlight(bool success)
    {
        DisableHighlight(success ? DisableMode.WIN : DisableMode.LOSE);
    }

    public virtual void DisableHighlight(DisableMode mode)
    {
        switch(mode)
        {
            case DisableMode.INSTANT:
                UISetDefaultState();
                break;
            case DisableMode.WIN:
                UICompleteWin();
                break;
            case DisableMode.LOSE:
                UICompleteFailed();
                break;
            case DisableMode.NONE:
            default:
                break;
        }
    }

    protected virtual IEnumerator DoTimeLeftRoutine()
    {
        while (true)
        {
            // Example: threshold 0.5 and timeLeft 0.25 give ratio 0.5, so each blink shows half
            // alpha for 0.05 s and full alpha for 0.125 s; blinks quicken as time runs out.
            if (timeLeft >= 0f && timeLeft < BlinkTimeThreshold)
            {
                SetBlinkElements(0.5f);
                yield return new WaitForRealSeconds(BLINK_MIN_INTERVAL);
                float blinkRatio = Mathf.Clamp01(timeLeft / BlinkTimeThreshold);
                SetBlinkElements(1f);
                yield return new WaitForRealSeconds(Mathf.Lerp(BLINK_MIN_INTERVAL, BLINK_MAX_INTERVAL, blinkRatio));

            }
            else if (timeLeft < 0f)
            {
                SetBlinkElements(1f);
                yield return null;
            }
            else
            {
                yield return null;
            }
        }

    }

    protected virtual void SetBlinkElements(float alpha)
    {
        rootCanvasGroup.Group.alpha = alpha;
    }

}
