/*
 * Keeps one persistent loading overlay that fades a CanvasGroup in or out over fadeTime real
 * seconds. Each ShowLoading call restarts the fade from the current alpha, runs the optional
 * callback at the end, and then sets IsDone.
 */
using IxroNix;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// Loading screen monobehaviour singleton.
/// </summary>
public class LoadingScreenUI : SingletonBehaviour<LoadingScreenUI>
{
    [SerializeField]
    CanvasGroup mainCanvas;    

    bool isDone;
    public bool IsDone { get { return isDone; } }

    [SerializeField]
    float fadeTime = 0.5f;

    #region INITIALIZATION

    protected override void Init()
    {
        base.Init();
        if(mainCanvas == null)
            mainCanvas = GetComponent<CanvasGroup>();

        DontDestroyOnLoad(this.gameObject);
    }

    #endregion
    #region LOADING SHOW/HIDE

    public void ShowLoading(bool show, UnityAction onDone = null)
    {
        isDone = false;
        // Stopping the coroutines cancels any earlier fade, and that fade's onDone never runs.
        StopAllCoroutines();
        StartCoroutine(ShowLoadingCoroutine(show, onDone));
    }

    /// <summary>
    /// Setting alpha to 1 first makes a fade-in finish at full opacity from the start, and makes a
    /// fade-out begin from full opacity.
    /// </summary>
    public void ForceShowLoading(bool show, UnityAction onDone = null)
    {
        mainCanvas.alpha = 1f;
        ShowLoading(show, onDone);
    }

    private IEnumerator ShowLoadingCoroutine(bool show, UnityAction onDone)
    {
        float start = Time.realtimeSinceStartup;
        float current = start;

        float startAlpha = mainCanvas.alpha;

        // Uses real time, so the fade still runs while timeScale is 0. For example, with fadeTime
        // 0.5 and 0.25 s elapsed, the eased factor is taken at 0.5.
        while(current - start < fadeTime)
        {
            mainCanvas.alpha = EasingUtility.Interpolate(startAlpha, show ? 1f : 0f, (current - start) / fadeTime, Easing.Mode.EaseInOutQuad);
            current = Time.realtimeSinceStartup;
            yield return null;
        }

        mainCanvas.alpha = show ? 1f : 0f;

        if(onDone != null)
            onDone();
        isDone = true;
    }

    #endregion


}
