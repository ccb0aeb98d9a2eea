/*
 * Fades a persistent loading overlay in and out, showing a message while it is visible. Show and
 * Hide each cancel any running fade and start ShowCoroutine. That coroutine activates the content
 * before fading in, deactivates it after fading out, then runs the optional callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using IxroNix;

public class GenericLoadingOverlay : SimpleSingletonBehaviour<GenericLoadingOverlay>
{
    [SerializeField] private GameObject contentRoot;
    [SerializeField] private CanvasGroup contentGroup;
    [SerializeField] private Text loadingText;
    [SerializeField] private float showTime;
    [SerializeField] private Easing.Mode easingIn;
    [SerializeField] private Easing.Mode easingOut;
    [SerializeField] private float timeoutDelay;

    /// <summary>
    /// The overlay starts hidden and fully transparent, and DontDestroyOnLoad keeps it alive across
    /// scene loads.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        DontDestroyOnLoad(this.gameObject);
        contentRoot.SetActive(false);
        contentGroup.alpha = 0;
    }

    public void Show(string text = null, UnityAction onShowComplete = null)
    {
        // A null or empty text falls back to "Loading".
        loadingText.text = string.IsNullOrEmpty(text) == false ? text : "Loading";
               
        // Stopping the running fade first lets the new fade start from the current alpha, and the
        // stopped fade's callback never runs.
        StopAllCoroutines();

        StartCoroutine(ShowCoroutine(true, onShowComplete));
    }

    public void SetText(string text)
    {
        loadingText.text = text;
    }

    public void Hide(UnityAction onHideComplete = null)
    {
        StopAllCoroutines();

        StartCoroutine(ShowCoroutine(false, onHideComplete));
    }

    private IEnumerator ShowCoroutine(bool show, UnityAction onComplete)
    {
        float desiredAlpha = show ? 1 : 0;
        Easing.Mode desiredEasing = show ? easingIn : easingOut;

        // The duration scales with the alpha still to cover: with showTime 0.4 and alpha 0.25,
        // showing takes 0.3 s and hiding takes 0.1 s.
        float desiredShowTime = show ? ((1.0f - contentGroup.alpha) * showTime) : (contentGroup.alpha * showTime);

        if (show)
        {
            contentRoot.SetActive(true);
        }

        yield return new WaitForTween(contentGroup.TweenTo(desiredAlpha, desiredShowTime, desiredEasing));
        
        if(show == false)
        {
            contentRoot.SetActive(false);
        }

        if(onComplete != null)
        {
            onComplete();
        }
    }
}
