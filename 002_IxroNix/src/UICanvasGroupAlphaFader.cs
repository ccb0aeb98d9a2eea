/*
 * Fades a CanvasGroup's alpha linearly through tweens run by TweenTGManager. It tracks the running
 * tween's id so that a new fade cancels the old one. FadeIn can activate the group's GameObject
 * before fading to 1, and FadeOut can deactivate it once the fade to 0 completes.
 */
using UnityEngine;
using IxroNix;

public class UICanvasGroupAlphaFader : MonoBehaviour {
    public enum StartMode {
        FadeIn = 0,
        FadeOut,
        Nothing
    }

    [SerializeField]
    private StartMode startBehaviour = StartMode.Nothing;
    [SerializeField]
    private CanvasGroup group;
    public CanvasGroup Group {
        get { return group; }
        set { group = value; }
    }
    [SerializeField]
    private float fadeTime = 1.0f;
    public float FadeTime {
        get { return fadeTime; }
        set { fadeTime = value; }
    }
    [SerializeField]
    private bool toggleGameObjectActive = false;

    /// <summary>
    /// Holds -1 while no fade is running; IsFading and StopFade rely on this.
    /// </summary>
    private int activeTweenId = -1;
    private float tVal;

    public bool IsFading {
        get { return activeTweenId >= 0; }
    }

    private void Start () {
        switch (startBehaviour) {
            case StartMode.FadeIn:
                FadeIn();
                break;
            case StartMode.FadeOut:
                FadeOut();
                break;
            case StartMode.Nothing:
            default:
                break;
        }
    }

    private void Reset () {
        if (group == null) {
            group = GetComponent<CanvasGroup>();
        }
    }

    public void StopFade () {
        if (activeTweenId >= 0) {
            TweenTGManager.Instance.StopTween(activeTweenId);
            activeTweenId = -1;
        }
    }

    /// <summary>
    /// With saveTargetAlpha the fade starts from the current alpha, so an interrupted fade
    /// continues without a jump. Otherwise FadeIn starts from 0 and FadeOut starts from 1.
    /// </summary>
    public void FadeIn (bool saveTargetAlpha = true) {
        if (toggleGameObjectActive && !group.gameObject.activeSelf) {
            group.gameObject.SetActive(true);
        }
        Fade(saveTargetAlpha ? group.alpha : 0, 1);
    }

    public void FadeOut (bool saveTargetAlpha = true) {
        Fade(saveTargetAlpha ? group.alpha : 1, 0, () => {
            if (toggleGameObjectActive && group.gameObject.activeSelf) {
                group.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// StopFade runs first, so only one tween writes the alpha at a time. The update callback does
    /// nothing once the component is destroyed, and the completion callback clears activeTweenId
    /// before it runs postEvent.
    /// </summary>
    public void Fade (float from, float to, UnityEngine.Events.UnityAction postEvent = null) {
        // Cancel any active tweens
        StopFade();
        // Create the tween
        activeTweenId = TweenTGManager.Instance.StartTween(-fadeTime, t => {
            if (this == null) { return; }
            tVal = EasingUtility.Interpolate(from, to, t, Easing.Mode.Linear);
            group.alpha = tVal;
        }, () => {
            activeTweenId = -1;
            if (postEvent != null && this != null) {
                postEvent();
            }
        });
    }
}
