/*
 * Queues toast notifications and shows them one after another in a single panel, driven by a
 * coroutine. ShowToast enqueues the data, raises the batch count, refreshes the "i/n" counter, and
 * starts the ShowToasts coroutine only when none is running. The coroutine slides the holder in
 * from the left and drifts it across a linger span while it dequeues each toast, holds it, and
 * fades the content between toasts. It then slides the holder out to the right and resets the
 * counters. The enqueue path and the coroutine share the queue, the two counters and
 * isShowingToast, so toasts added mid-run join the current batch.
 */
using System.Collections;
using System.Collections.Generic;
using IxroNix;
using UnityEngine;
using UnityEngine.UI;
using Mode = IxroNix.Easing.Mode;

public class GenericToastManager : SimpleSingletonBehaviour<GenericToastManager>
{
    [SerializeField] private CanvasGroup topCanvasGroup;
    [SerializeField] private RectTransform toastHolder;
    [SerializeField] private RectTransform contentRect;
    [SerializeField] private CanvasGroup contentCanvasGroup;
    [SerializeField] private RectTransform toastIconHolder;
    [SerializeField] private Image toastIcon;
    [SerializeField] private Text titleText;
    [SerializeField] private Text messageText;
    [SerializeField] private Text toastCounterText;
    /// <summary>
    /// In SetDisplayData, x acts as left padding and y as right padding: x=100 and y=20 give an
    /// anchored x of 40 and a width 120 smaller than the parent.
    /// </summary>
    [SerializeField] private Vector2 iconContentPadding;
    [SerializeField] private Vector2 noIconContentPadding;
    [SerializeField, Header("Animation")] private float holdTime;
    [SerializeField] private float animTime;
    /// <summary>
    /// Width of the span, centred on x=0, that the holder drifts across while toasts are held.
    /// </summary>
    [SerializeField] private float lingerWidth;
    [SerializeField, CustomName("Anim In")] private Mode animEasingModeIn;
    [SerializeField, CustomName("Anim Out")] private Mode animEasingModeOut;
    [SerializeField, CustomName("Alpha In")] private Mode animCanvasEasingModeIn;
    [SerializeField, CustomName("Alpha Out")] private Mode animCanvasEasingModeOut;

    /// <summary>
    /// One-based index of the toast on screen, and 0 between batches.
    /// </summary>
    private int processingBatchIndex;
    /// <summary>
    /// Counts every toast enqueued since the last batch ended, including ones added while the
    /// coroutine runs.
    /// </summary>
    private int batchCount;
    /// <summary>
    /// Set while the coroutine runs, so ShowToast never starts a second one.
    /// </summary>
    private bool isShowingToast;

    private Queue<ToastData> pendingToasts = new Queue<ToastData>();

    #region Data

    public struct ToastData
    {
        public string title;
        public string message;
        public Sprite icon;
    }

    #endregion
    
    #region Init

    protected override void Init()
    {
        base.Init();
        DontDestroyOnLoad(gameObject);

        // The panel stays invisible until the first toast arrives.
        topCanvasGroup.alpha = 0;
    }
    
    #endregion

    public static ToastData CreateToastData(string title, string message, Sprite icon = null)
    {
        return new ToastData
        {
            title = title,
            message = message,
            icon = icon
        };
    }
    
    public void ShowToasts(List<ToastData> toastsData) 
    {
        for (var i = 0; i < toastsData.Count; i++)
        {
            ShowToast(toastsData[i]);
        }
    }
    public void ShowToast(ToastData toastData)
    {
        ShowToast(toastData.title, toastData.message, toastData.icon);
    }
    
    public void ShowToast(string title, string message, Sprite icon = null)
    {
        pendingToasts.Enqueue(CreateToastData(title, message, icon));
        
        batchCount++;
        UpdateCounterDisplay();
        
        // A running coroutine drains the queue until it is empty, so a toast added mid-run is
        // shown without a new start.
        if (!isShowingToast)
            StartCoroutine(ShowToasts());
    }
    
    private void UpdateCounterDisplay()
    {
        // A single toast shows no counter; with three queued, the first reads "1/3".
        if (batchCount > 1)
        {
            toastCounterText.text = $"{processingBatchIndex}/{batchCount}";
        }
        else
        {
            toastCounterText.text = string.Empty;
        }
    }
    
    private void SetDisplayData(ToastData toastData)
    {
        if (toastData.icon != null)
        {
            toastIconHolder.gameObject.SetActive(true);
            toastIcon.sprite = toastData.icon;
            contentRect.anchoredPosition = new Vector2(iconContentPadding.x * 0.5f - iconContentPadding.y * 0.5f, contentRect.anchoredPosition.y);
            contentRect.sizeDelta = new Vector2(-iconContentPadding.y - iconContentPadding.x, contentRect.sizeDelta.y);
        }
        else
        {
            toastIconHolder.gameObject.SetActive(false);
            contentRect.anchoredPosition = new Vector2(noIconContentPadding.x * 0.5f - noIconContentPadding.y * 0.5f, contentRect.anchoredPosition.y);
            contentRect.sizeDelta = new Vector2(-noIconContentPadding.y - noIconContentPadding.x, contentRect.sizeDelta.y);
        }

        titleText.text = toastData.title;
        messageText.text = toastData.message;
    }
    
    private IEnumerator ShowToasts()
    {
        // A second guard, in case the coroutine is started while one is already running or the
        // queue is empty.
        if (isShowingToast || pendingToasts.Count == 0)
            yield break;

        // 1920 is the fallback width when this object has no RectTransform.
        float refWidth = 1920f;
        var selfRect = transform as RectTransform;
        if (selfRect != null)
            refWidth = selfRect.sizeDelta.x;

        // Places the holder just beyond the right edge: a width of 1920 and a holder of 400 give
        // endX 1160 and startX -1160.
        var endX = refWidth * 0.5f + toastHolder.sizeDelta.x * 0.5f;
        var startX = -endX;
        var y = toastHolder.anchoredPosition.y;
        
        var startPos = new Vector2(startX, y);
        var lingerStart = new Vector2(-lingerWidth*0.5f, y);
        var lingerEnd = new Vector2(lingerWidth*0.5f, y);
        var endPos = new Vector2(endX, y);

        isShowingToast = true;

        //init position
        topCanvasGroup.alpha = 0;
        toastHolder.anchoredPosition = startPos;
        contentCanvasGroup.alpha = 1;
        
        // Counting starts at 1 so the counter reads "1/3", not "0/3", already while sliding in.
        processingBatchIndex = 1;
        
        // Peek rather than Dequeue, so the first toast shows while sliding in and is still handled
        // by the loop below.
        SetDisplayData(pendingToasts.Peek());
        UpdateCounterDisplay();
        
        //Start Anim
        TweenTG.Tween(topCanvasGroup, 0f, 1f, -animTime, animCanvasEasingModeIn);
        
        yield return new WaitForTween(toastHolder.Tween(RectTransformVector2.AnchoredPosition,  startPos, lingerStart, -animTime, animEasingModeIn));

        // The estimate uses the queue length at this moment: 3 toasts, holdTime 2 and animTime 0.5
        // give 9. Toasts added later lengthen the display but not this drift.
        var approxTimeToLinger = pendingToasts.Count * (holdTime + animTime*2);
        toastHolder.TweenTo(RectTransformVector2.AnchoredPosition, lingerEnd, -approxTimeToLinger, Mode.EaseInOutQuad);
        
        while (pendingToasts.Count > 0)
        {
            var next = pendingToasts.Dequeue();
            SetDisplayData(next);
            
            UpdateCounterDisplay();
            
            // Fades in only after the previous pass faded out. The first toast is already at alpha
            // 1.
            if (contentCanvasGroup.alpha < 1)
                yield return new WaitForTween(contentCanvasGroup.TweenTo(1, -animTime, animCanvasEasingModeIn));
            
            yield return new WaitForRealSeconds(holdTime);

            // The last toast is not faded, so it stays visible while the panel slides out.
            if (pendingToasts.Count > 0)
                yield return new WaitForTween(contentCanvasGroup.Tween(1, 0, -animTime, animCanvasEasingModeOut));

            processingBatchIndex++;
        }
        
        // Resets before the slide-out, so toasts added from here on start a new count.
        processingBatchIndex = 0;
        batchCount = 0;
        
        //Start Anim
        TweenTG.Tween(topCanvasGroup, 1f, 0f, -animTime, animCanvasEasingModeOut);
        
        yield return new WaitForTween(toastHolder.TweenTo(RectTransformVector2.AnchoredPosition, endPos, -animTime, animEasingModeOut));
        
        // Toasts enqueued during the slide-out missed the finished loop, and ShowToast did not
        // start them because the flag was still set. Clearing the flag first lets the restart
        // below pass the guard.
        isShowingToast = false;
        
        //Repeat
        if (pendingToasts.Count > 0)
            StartCoroutine(ShowToasts());
    }
}
