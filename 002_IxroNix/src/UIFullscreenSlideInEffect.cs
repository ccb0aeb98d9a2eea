using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// slides a UI element into the view from off-screen and back out. Requires a stretch-stretch anchored object
public class UIFullscreenSlideInEffect : MonoBehaviour
{
    private enum ESlideDirection
    {
        LEFT_TO_RIGHT,
        RIGHT_TO_LEFT,
        UP_TO_DOWN,
        DOWN_TO_UP
    }
    // properties
    [SerializeField]
    private float slideDuration = 0.5f;

    public float SlideDuration { get { return slideDuration; } set { slideDuration = value; } }

    [SerializeField]
    private AnimationCurve slideCurve = AnimationCurve.EaseInOut(0,0,1,1);

    public AnimationCurve SlideCurve { get { return slideCurve; } set { slideCurve = value; } }

    [SerializeField]
    private bool slideOnStart;

    public bool SlideOnStart { get { return slideOnStart; } set { slideOnStart = value; } }

    [SerializeField]
    private ESlideDirection slideInDirection = ESlideDirection.DOWN_TO_UP;

    [SerializeField]
    private ESlideDirection slideOutDirection = ESlideDirection.UP_TO_DOWN;

    // called when slide in finishes. Subscribe to AddListener
    [SerializeField]
    private UnityEvent onSlideInDone = new UnityEvent();

    // called slide in completion. Subscribe to AddListener
    public UnityEvent OnSlideInDone { get { return onSlideInDone; } }

    // called when slide out finishes. Subscribe to AddListener
    [SerializeField]
    private UnityEvent onSlideOutDone = new UnityEvent();

    // called when slide out finishes. Subscribe to AddListener
    public UnityEvent OnSlideOutDone { get { return onSlideOutDone; } }

    // utility variables
    private Coroutine slideRoutine = null;
    private RectTransform rectTransform;
    private Vector2 offsetOutside = new Vector2();
    private Vector2 offsetUsed = new Vector2();
    private float animT = 0f;
    private float usedT = 0f;

    // start
    private void Start()
    {
          // initial state
        if (slideOnStart)
        {
            SlideIn();
        }
    }

    // setup the rect trans on-demand
    private void SetRectTransform()
    {
        if (rectTransform == null)
        {
            rectTransform = transform as RectTransform;
            if (rectTransform == null)
            {
                Debug.LogWarning("No rect transform found for object " + name);
            }
        }
    }

    // play the slide in effect. Does nothing if object has no rect transform found
    public void SlideIn()
    {
        SetRectTransform();

        StopActiveSlide();

        if (rectTransform != null)
        {
            slideRoutine = StartCoroutine(SlideCoroutine(true));
        }
    }

    // play the slide out effect. Does nothing if object has no rect transform found
    public void SlideOut()
    {
        SetRectTransform();

        StopActiveSlide();

        if (rectTransform != null)
        {
            slideRoutine = StartCoroutine(SlideCoroutine(false));
        }
    }

    /// <summary>
    /// Every slide begins off-screen, even a slide-out that starts from a partial slide-in.
    /// </summary>
    IEnumerator SlideCoroutine(bool slideIn)
    {
        // determine active slide direction
        ESlideDirection slideDir = slideIn ? slideInDirection : slideOutDirection;
        // configure the offset outside of the view
        switch (slideDir)
        {
            case ESlideDirection.LEFT_TO_RIGHT:
                // The element's own size is used as the offset, so it sits fully outside its
                // parent.
                offsetOutside.x = -rectTransform.rect.width;
                offsetOutside.y = 0;
                break;
            case ESlideDirection.RIGHT_TO_LEFT:
                offsetOutside.x = rectTransform.rect.width;
                offsetOutside.y = 0;
                break;
            case ESlideDirection.UP_TO_DOWN:
                offsetOutside.y = rectTransform.rect.height;
                offsetOutside.x = 0;
                break;
            case ESlideDirection.DOWN_TO_UP:
                offsetOutside.y = -rectTransform.rect.height;
                offsetOutside.x = 0;
                break;
        }

        // Min and max get the same offset so a stretched element moves without resizing.
        rectTransform.offsetMin = offsetOutside;
        rectTransform.offsetMax = offsetOutside;

        animT = 0f;

        // iterate
        while(true)
        {
            // evaluate animation
            if (slideIn)
            {
                usedT = slideCurve.Evaluate(animT);

                // outside position to centre
                offsetUsed.x = Mathf.LerpUnclamped(offsetOutside.x, 0f, usedT);
                offsetUsed.y = Mathf.LerpUnclamped(offsetOutside.y, 0f, usedT);
            }
            else
            {
                usedT = slideCurve.Evaluate(animT);

                // centre to outside position
                offsetUsed.x = Mathf.LerpUnclamped(0f, offsetOutside.x, usedT);
                offsetUsed.y = Mathf.LerpUnclamped(0f, offsetOutside.y, usedT);
            }

            // apply to transform
            rectTransform.offsetMin = offsetUsed;
            rectTransform.offsetMax = offsetUsed;

            // check exit condition
            if(animT >= 1f)
            {
                if(slideIn)
                {
                    onSlideInDone.Invoke();
                }
                else
                {
                    onSlideOutDone.Invoke();
                }
                break;
            }

            // keep going
            animT += Time.deltaTime * (1f / SlideDuration);
            animT = Mathf.Clamp(animT, 0f, 1f);
            yield return null;
        }
    }

    // stop active slide if any
    public void StopActiveSlide()
    {
        if (slideRoutine != null)
        {
            // A stopped coroutine never raises its done event, so listeners waiting on slide-out
            // are not called.
            StopCoroutine(slideRoutine);
            slideRoutine = null;
        }
    }
}
