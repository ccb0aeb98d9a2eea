/*
 * A persistent, single-instance prompt dialog that shows either a generic title-and-text layout or
 * a Facebook layout over a full-screen canvas. Each Show method switches the layout objects,
 * clears all three button events, registers the caller's callbacks and then runs ShowAnim, which
 * fades the background in and scales the box up from zero. A button click invokes its event, then
 * runs HideAnim unless the callback opened a new prompt, which is detected through showCount.
 * HideAnim hides the top canvas only if no show started during its tween, so a prompt chained from
 * a callback stays visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using IxroNix;

public class UIPrompt : SimpleSingletonBehaviour<UIPrompt>
{
    [SerializeField] private CanvasGroup topCanvas;

    [SerializeField] private CanvasGroup bgCanvasGroup;
    [SerializeField] private IxroNix.Easing.Mode bgEasingMode;
    [SerializeField] private float bgShowTime;

    [SerializeField] private RectTransform promptBox;
    [SerializeField] private IxroNix.Easing.Mode promptBoxEasingModeShow;
    [SerializeField] private IxroNix.Easing.Mode promptBoxEasingModeHide;
    [SerializeField] private float promptShowTime;
    [SerializeField] private Button buttonX;

    [Header("Generic elements")]
    [SerializeField] private Text standardText;
    [SerializeField] private GameObject standardTextRoot;
    [SerializeField] private Button standardButtonOk;
    [SerializeField] private GameObject standardActions;
    [SerializeField] private GameObject standardBody;
    [SerializeField] private Text bodyText;

    [Header("Facebook elements")]
    [SerializeField] private GameObject facebookTitle;
    [SerializeField] private GameObject FacebookTitleRoot;
    [SerializeField] private GameObject facebookBody;
    [SerializeField] private GameObject facebookActions;
    [SerializeField] private Button facebookButton;

    private UnityEvent onOkPressed = new UnityEvent();
    private UnityEvent onXPressed = new UnityEvent();
    private UnityEvent onFacebookButtonPressed = new UnityEvent();
    /// <summary>
    /// Incremented by every ShowAnim; comparing it before and after a callback or a tween tells
    /// whether a new prompt was shown in between.
    /// </summary>
    private int showCount;
    protected override void Init()
    {
        base.Init();
        DontDestroyOnLoad(gameObject);
        // Starts invisible and lets clicks pass through until a prompt is shown.
        topCanvas.alpha = 0f;
        topCanvas.blocksRaycasts = false;
        standardActions.SetActive(false);

        buttonX.onClick.AddListener(() =>
        {
            int shownBefore = showCount;
            onXPressed.Invoke();
            // If the callback opened another prompt, hiding is skipped so the new prompt isn't
            // faded out.
            if (showCount == shownBefore) StartCoroutine(HideAnim());
        });

        standardButtonOk.onClick.AddListener(() =>
        {
            int shownBefore = showCount;
            onOkPressed.Invoke();
            if (showCount == shownBefore) StartCoroutine(HideAnim());
        });

        facebookButton.onClick.AddListener(() =>
        {
            int shownBefore = showCount;
            onFacebookButtonPressed.Invoke();
            if (showCount == shownBefore) StartCoroutine(HideAnim());
        });
    }


    public void ShowGeneric(string title, string text, UnityEngine.Events.UnityAction onClose = null)
    {
        standardTextRoot.SetActive(true);
        standardActions.SetActive(true);
        standardBody.SetActive(true);

        facebookBody.SetActive(false);
        facebookActions.SetActive(false);
        FacebookTitleRoot.SetActive(false);

        standardText.text = title.ToUpperInvariant();
        bodyText.text = text;
        // Clearing all three events drops the callbacks of the previous prompt, so a stale handler
        // never fires on this one.
        onOkPressed.RemoveAllListeners();
        onXPressed.RemoveAllListeners();
        onFacebookButtonPressed.RemoveAllListeners();
        // With no onClose, OK and X only hide the prompt.
        if(onClose != null)
        {
            onOkPressed.AddListener(onClose);
            onXPressed.AddListener(onClose);
        }
        StartCoroutine(ShowAnim());
    }

    public void ShowFacebookPrompt(UnityEngine.Events.UnityAction onPressButton, UnityEngine.Events.UnityAction onExit)
    {
        standardTextRoot.SetActive(false);
        standardActions.SetActive(false);
        standardBody.SetActive(false);

        FacebookTitleRoot.SetActive(true);
        facebookBody.SetActive(true);
        facebookActions.SetActive(true);

        onOkPressed.RemoveAllListeners();
        onXPressed.RemoveAllListeners();
        onFacebookButtonPressed.RemoveAllListeners();

        onFacebookButtonPressed.AddListener(onPressButton);
        onXPressed.AddListener(onExit);

        StartCoroutine(ShowAnim());

    }


    private IEnumerator ShowAnim()
    {
        
        // Counted before the first yield, so a click handler that calls a Show method changes
        // showCount before its own check runs.
        showCount++;
        topCanvas.alpha = 1f;
        topCanvas.blocksRaycasts = true;
        bgCanvasGroup.alpha = 0f;
        // The buttons stay disabled until the box finishes scaling in, so they can't be clicked
        // mid-animation.
        buttonX.interactable = false;
        standardButtonOk.interactable = false;
        facebookButton.interactable = false;
        IxroNix.TweenTG.Tween(bgCanvasGroup, 0f, 1f, bgShowTime, bgEasingMode);
        // Only the box tween is awaited; the background fade runs alongside it.
        yield return new WaitForTween(
            IxroNix.TweenTG.Tween(
                promptBox, IxroNix.TransformVector3.Scale, 
                Vector3.zero, Vector3.one, 
                -promptShowTime, promptBoxEasingModeShow)
            );
        buttonX.interactable = true;
        standardButtonOk.interactable = true;
        facebookButton.interactable = true;
    }

    private IEnumerator HideAnim()
    {
        // Snapshot used to detect a show that starts while this hide is animating.
        int shownBefore = showCount;
        buttonX.interactable = false;
        standardButtonOk.interactable = false;
        facebookButton.interactable = false;
        IxroNix.TweenTG.Tween(bgCanvasGroup, 1f, 0f, bgShowTime, bgEasingMode);
        yield return new WaitForTween(
            IxroNix.TweenTG.Tween(
                promptBox, IxroNix.TransformVector3.Scale, 
                Vector3.one, Vector3.zero, 
                -promptShowTime, promptBoxEasingModeHide)
            );
        // A prompt shown meanwhile stays up.
        if (showCount != shownBefore) yield break;
        // The canvas is hidden and stops blocking input only after the box has scaled to zero.
        topCanvas.alpha = 0f;
        topCanvas.blocksRaycasts = false;
    }
}
