/*
 * Loops a tutorial hint in which a finger presses the joystick and drags it toward Direction. Each
 * pass resets the joystick, shows the raised finger, switches to the pressed sprite, tweens the
 * joystick out while the finger fades, then pauses before repeating.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using IxroNix;
using static IxroNix.Easing;

public class BalanceTutorialHintUI : TutorialHintUI
{
    [Header("References")]
    [SerializeField]
    private AnimatedElementUI joy;
    [SerializeField]
    private Image finger;
    [SerializeField]
    private Sprite fingerDefaultSprite;
    [SerializeField]
    private Sprite fingerDownSprite;

    private Vector3 direction;
    
    public Vector3 Direction { get { return direction; } set { direction = value; } }

    void Awake()
    {
        joy.Setup();
    }

    protected override IEnumerator DoLoopingAnimation()
    {
        TweenTGGroup tweenGroup = new TweenTGGroup();

        while (true)
        {
            joy.SetDefaultPosition();
            // The delta is reassigned on each pass, so a changed Direction takes effect on the
            // next loop. The Vector3 drops z when converted to Vector2, so (1,0,0) moves the
            // joystick 120 units right.
            joy.AnchoredDelta = direction * 120f;
            finger.color = Color.white;
            finger.sprite = fingerDefaultSprite;
            yield return new WaitForRealSeconds(0.5f);

            finger.sprite = fingerDownSprite;
            yield return new WaitForRealSeconds(0.5f);

            // StartTween(false) moves from rest to rest+delta, and the finger's fade lasts twice
            // the joystick's tween time.
            tweenGroup.Add(joy.StartTween(false));
            tweenGroup.Add(TweenTG.Tween(finger, Channel.alpha, 1f, 0f, joy.Time * 2f, Mode.EaseInQuadratic));

            yield return new WaitForTweenGroup(tweenGroup);
            yield return new WaitForRealSeconds(1f);
        }
    }
}
