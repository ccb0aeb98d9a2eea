/*
 * Base class for panels that show and hide through coroutine tweens. SetActive starts BaseTweenIn
 * or BaseTweenOut, and each runs in a fixed order: the begin hook, the panel's tween coroutine,
 * then the complete hook. Subclasses override these hooks. Only one tween routine runs at a time,
 * because starting one stops the other, and lastActiveState records the most recently requested
 * state.
 */
using System.Collections;
using IxroNix;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base class for the panels in the main UI
/// </summary>
public class BasePanelUI : MonoBehaviour
{
    public Button BackButton;
    private IEnumerator baseTweenRoutine;
    /// <summary>
    /// Records the requested state, so calling SetActive(true) again while the panel is already on
    /// does not restart the tween-in.
    /// </summary>
    private bool lastActiveState = false;
    private UnityEvent onTweenInDone = new UnityEvent();  //event dispatched when the tween in is complete

    private UnityAction onBackButtonClick;

    /// <summary>
    /// True while a routine reference is held. It is cleared at the end of each routine and by
    /// StopTween.
    /// </summary>
    public bool IsTweening { get { return baseTweenRoutine != null; } }
    public UnityEvent OnTweenInDone { get { return onTweenInDone; } }

    /// <summary>
    /// Each call adds to the stored delegate and adds another click listener to BackButton, if one
    /// is assigned.
    /// </summary>
    public void SetUpBackButton(UnityAction onBackButtonPressed)
    {
        onBackButtonClick += onBackButtonPressed;

        if(BackButton != null)
            BackButton.onClick.AddListener(OnBackButtonClick);
    }

    protected virtual void OnBackButtonClick()
    {
        if(onBackButtonClick != null)
            onBackButtonClick();
    }

    #region SETACTIVE

    /// <summary>
    /// Stops any running tween and switches the object directly, so none of the begin or complete
    /// hooks run.
    /// </summary>
    public void SetActiveInstant(bool active)
    {
        StopTween();
        gameObject.SetActive(active);
        lastActiveState = active;
    }

    /// <summary>
    /// Tweens in only when the requested state changes from false to true. Tweens out only if the
    /// object is active in the hierarchy; otherwise it just records the new state.
    /// </summary>
    public virtual void SetActive(bool active)
    {
        if(active && !lastActiveState)
        {
            gameObject.SetActive(true);
            StopTween();
            baseTweenRoutine = BaseTweenIn();
            StartCoroutine(baseTweenRoutine);
        }
        else if(!active && this.gameObject.activeInHierarchy)
        {
            StopTween();
            baseTweenRoutine = BaseTweenOut();
            StartCoroutine(baseTweenRoutine);
        }
        lastActiveState = active;
    }
    #endregion

    private void StopTween()
    {
        if(baseTweenRoutine != null)
        {
            StopCoroutine(baseTweenRoutine);
            baseTweenRoutine = null;
        }
    }

    #region TWEENING

    private IEnumerator BaseTweenIn()
    {
        gameObject.SetActive(true);
        OnTweenInBegin();

        // Unity runs the nested enumerator to completion before this routine continues.
        yield return TweenInPanel();

        OnTweenInComplete();
        baseTweenRoutine = null;
    }

    protected virtual void OnTweenInBegin()
    {
    }

    protected virtual void OnTweenInComplete()
    {
        onTweenInDone.Invoke();
    }

    protected virtual IEnumerator TweenInPanel()
    {
        yield return 0;
    }

    private IEnumerator BaseTweenOut()
    {
        OnTweenOutBegin();
        yield return TweenOutPanel();
        OnTweenOutComplete();
        // Deactivates the object after the complete hook, so that hook still runs on an active
        // object.
        gameObject.SetActive(false);
        baseTweenRoutine = null;
    }

    protected virtual void OnTweenOutBegin()
    {
    }

    protected virtual void OnTweenOutComplete()
    {
    }

    protected virtual IEnumerator TweenOutPanel()
    {
        yield return 0;
    }

    #endregion
}
