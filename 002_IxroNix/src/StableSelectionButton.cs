/*
 * Shows a stable entry as a button that plays a click sound and a small scale bounce, then passes
 * itself to whoever subscribed to OnStableButtonClicked. A static field shared by every instance
 * tracks the highlighted button, so highlighting one first calls UnHighlight on the previous one.
 * UnHighlight is empty here and virtual so subclasses can supply the visual change. Awake attaches
 * the click listener, so clicks do nothing until it has run.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;
using System;

public class StableSelectionButton : MonoBehaviour
{
    [HideInInspector]
    public Button buttonElement;
    public Action<StableSelectionButton> OnStableButtonClicked;

    public RiderStats riderStats;
    public BullStats bullStats;

    private RiderSelectionButton riderSelectionButton;

    /// <summary>
    /// Shared across all instances and holds the button whose Highlight ran last.
    /// </summary>
    private static StableSelectionButton highlightedButton;

    private void Awake()
    {
        buttonElement = GetComponent<Button>();
        buttonElement.onClick.AddListener(OnClickedRider);

        riderSelectionButton = GetComponent<RiderSelectionButton>();
    }

    public virtual void Highlight()
    {

        // Calling Highlight on the button that is already highlighted still runs its own
        // UnHighlight first.
        if(highlightedButton != null)
        {
            highlightedButton.UnHighlight();
        }

        highlightedButton = this;
    }

    public virtual void UnHighlight()
    {
    }

    private void OnClickedRider()
    {
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
        SmallBounce();

        // With no subscribers, a click only plays the sound and the bounce.
        if(OnStableButtonClicked != null)
            OnStableButtonClicked(this);
    }

    protected void BigBounce()
    {
        SingletonBehaviour<TweenTGManager>.Instance.StartTween(0.3f,
            f => {
                // Unity's overloaded equality reports a destroyed component as null, so the tween
                // stops writing to a destroyed object's transform.
                if (this != null)
                {
                    // Scale rises from 1 to 1.5 over 0.3 seconds with a bounce ease, and the
                    // completion callback then eases it back to 1 over 1.5 seconds.
                    transform.localScale = EasingUtility.Interpolate(1, 1.5f, f, Easing.Mode.OutBounce) * Vector3.one;
                }
                }, ()=>
                    SingletonBehaviour<TweenTGManager>.Instance.StartTween(1.5f,
                        f => {
                            if (this != null)
                            {
                                transform.localScale = EasingUtility.Interpolate(1.5f, 1, f, Easing.Mode.SineInOut) * Vector3.one;
                            }
                        })
                );
    }

    protected void SmallBounce()
    {
        SingletonBehaviour<TweenTGManager>.Instance.StartTween(0.2f,
            f => {
                // Scale rises from 1 to 1.14 over 0.2 seconds, and the completion callback eases
                // it back to 1 over 0.3 seconds.
                transform.localScale = EasingUtility.Interpolate(1, 1.14f, f, Easing.Mode.BackEaseOut) * Vector3.one;
            }, () =>
                    SingletonBehaviour<TweenTGManager>.Instance.StartTween(0.3f,
                        f => {
                            transform.localScale = EasingUtility.Interpolate(1.14f, 1, f, Easing.Mode.BackEaseOut) * Vector3.one;
                        })
            );
    }


}
