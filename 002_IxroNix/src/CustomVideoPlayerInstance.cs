/*
 * Holds a video's media player, aspect fitter, top canvas group and slide-in effect for other
 * scripts to reach. It raises OnVideoClicked for every pointer click this UI element receives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CustomVideoPlayerInstance : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] MediaPlayerCtrl mediaPlayerScript;
    [SerializeField] AspectRatioFitter aspectFitter;
    [SerializeField] CanvasGroup topCanvasGroup;

    [SerializeField] UIFullscreenSlideInEffect slideEffect;

    /// <summary>
    /// Created here and exposed only through a getter, so listeners are added to this one event
    /// object and it cannot be replaced.
    /// </summary>
    UnityEngine.Events.UnityEvent onVideoClicked = new UnityEngine.Events.UnityEvent();

    public MediaPlayerCtrl MediaPlayerScript
    {
        get { return mediaPlayerScript; }
    }

    public AspectRatioFitter AspectFitter
    {
        get { return aspectFitter; }
    }

    public CanvasGroup TopCanvasGroup
    {
        get { return topCanvasGroup; }
        set { topCanvasGroup = value; }
    }

    public UIFullscreenSlideInEffect SlideEffect
    {
        get { return slideEffect; }
    }

    public UnityEngine.Events.UnityEvent OnVideoClicked
    {
        get { return onVideoClicked; }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onVideoClicked.Invoke();
    }
}
