/*
 * A panel showing the rider and bull names and their two energy meters, passing values on to the
 * indicators. Tweening in runs in two waves: the content and indicators slide together, then the
 * texts. Tweening out reverses that order.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using IxroNix;

public class BarsUI : BasePanelUI
{
    [SerializeField]
    private BullAngerIndicatorUI bullEnergy;

    [SerializeField]
    private EnergyIndicatorUI playerEnergy;

    [SerializeField]
    private Text bullName;

    [SerializeField]
    private Text riderName;

    [Header("Animations")]
    [SerializeField]
    private AnimatedElementUI contentLeft;
    [SerializeField]
    private AnimatedElementUI indicatorLeft;
    [SerializeField]
    private AnimatedElementUI textLeft;

    [SerializeField]
    private AnimatedElementUI contentRight;
    [SerializeField]
    private AnimatedElementUI indicatorRight;
    [SerializeField]
    private AnimatedElementUI textRight;

    /// <summary>
    /// Rest positions must be captured while the elements sit at their layout positions. The texts
    /// are only moved to their offsets later, in TweenInPanel.
    /// </summary>
    void Awake()
    {
        contentLeft.Setup();
        contentRight.Setup();

        indicatorLeft.Setup();
        indicatorRight.Setup();

        textLeft.Setup();
        textRight.Setup();
    }

    public void SetNames(string rider, string bull)
    {
        riderName.text = rider.ToUpper();
        bullName.text = bull.ToUpper();
    }

    public void SetInitials(float bull, float player)
    {
        bullEnergy.SetDirect(bull);
        playerEnergy.SetDirect(player);
    }

    public void SetBullValue(float bullAnger)
    {
        bullEnergy.NormalizedValue = bullAnger;
    }

    public void SetPlayerValue(float normalizedLife)
    {
        playerEnergy.NormalizedValue = normalizedLife;
    }

    public void ReleaseBullEnergy()
    {
        bullEnergy.Release();
    }

    protected override IEnumerator TweenInPanel()
    {
        // The texts are snapped to their offsets first, so they stay away from rest during the
        // first wave instead of showing before their own tween.
        textLeft.SetToFromPosition();
        textRight.SetToFromPosition();

        TweenTGGroup tween = new TweenTGGroup();

        tween.Add(contentLeft.StartTween(true));
        tween.Add(contentRight.StartTween(true));

        tween.Add(indicatorLeft.StartTween(true));
        tween.Add(indicatorRight.StartTween(true));

        // The group is reused, and the text tweens are added only after this wait. The texts
        // therefore start once both content and indicators have finished.
        yield return new WaitForTweenGroup(tween);

        tween.Add(textLeft.StartTween(true));
        tween.Add(textRight.StartTween(true));

        yield return new WaitForTweenGroup(tween);
    }

    protected override IEnumerator TweenOutPanel()
    {
        TweenTGGroup tween = new TweenTGGroup();

        tween.Add(textLeft.StartTween(false));
        tween.Add(textRight.StartTween(false));

        yield return new WaitForTweenGroup(tween);

        tween.Add(contentLeft.StartTween(false));
        tween.Add(contentRight.StartTween(false));

        tween.Add(indicatorLeft.StartTween(false));
        tween.Add(indicatorRight.StartTween(false));

        yield return new WaitForTweenGroup(tween);
    }
}
