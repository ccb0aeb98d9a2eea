/*
 * Bull anger meter built on EnergyIndicatorUI, adding two air-puff images and an idle fire used as
 * its secondary state. Release runs a coroutine in which the meter swells and pauses, then the
 * puffs burst outward while fading as the value drains to zero using emptyTime. After the drain
 * tween and the puffs finish, the puffs are hidden and the meter scales back to normal size.
 */
using UnityEngine;
using IxroNix;
using System.Collections;

public class BullAngerIndicatorUI : EnergyIndicatorUI
{
    [SerializeField]
    private ImageElementUI airPuffRight;
    [SerializeField]
    private ImageElementUI airPuffLeft;
    [SerializeField]
    private BullFireUI idleFire;
    
    private ImageElementUI[] airPuffs;

    [SerializeField]
    private float emptyTime = 1f;

    private int fireTween = -1;

    protected override void Awake()
    {
        base.Awake();

        // The left puff is index 0 and the right is index 1, and both start hidden.
        airPuffs = new ImageElementUI[2];
        airPuffs[0] = airPuffLeft;
        airPuffs[1] = airPuffRight;

        for (int i = 0; i < airPuffs.Length; i++)
        {
            airPuffs[i].Setup();
            airPuffs[i].GameObject.SetActive(false);
        }

        idleFire.gameObject.SetActive(false);
    }

    public void Release()
    {
        StartCoroutine(DoRelease());
    }

    private IEnumerator DoRelease()
    {
        TweenTGGroup group = new TweenTGGroup();

        group.Add(TweenTG.Tween(transform, TransformVector3.Scale, Vector3.one, Vector3.one * 1.5f, -0.5f, Easing.Mode.easeInCubic));

        yield return new WaitForTweenGroup(group);
        yield return new WaitForRealSeconds(0.5f);

        for (int i = 0; i < airPuffs.Length; i++)
        {
            airPuffs[i].GameObject.SetActive(true);
            group.Add(TweenTG.Tween(airPuffs[i].Image, Channel.alpha, 1f, 0f, -0.5f, Easing.Mode.easeInCubic));
        }

        group.Add(TweenTG.Tween(airPuffRight.Transform, TransformVector3.Scale, Vector3.zero, Vector3.one * 1.5f, -0.5f, Easing.Mode.easeInCubic));
        // The left puff ends at x = -1.5, mirroring the right puff horizontally.
        group.Add(TweenTG.Tween(airPuffLeft.Transform, TransformVector3.Scale, Vector3.zero, new Vector3(-1f, 1f, 1f) * 1.5f, -0.5f, Easing.Mode.easeInCubic));

        // smoothTime is emptyTime only for the NormalizedValue assignment and is restored right
        // after. tweenID is then awaited as the drain tween.
        float oldSmoothTime = smoothTime;

        smoothTime = emptyTime;
        NormalizedValue = 0f;

        smoothTime = oldSmoothTime;

        yield return new WaitForTween(tweenID);
        yield return new WaitForTweenGroup(group);

        for (int i = 0; i < airPuffs.Length; i++)
        {
            airPuffs[i].GameObject.SetActive(false);
        }

        // The scale-back tween is added to the group but not awaited, so the coroutine ends while
        // it is still running.
        group.Add(TweenTG.TweenTo(transform, TransformVector3.Scale, Vector3.one, -1f, Easing.Mode.OutQuad));
    }

    protected override void SetSecondary(bool state)
    {
        idleFire.SetActive(state);
    }
}
