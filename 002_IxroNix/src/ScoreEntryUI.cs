/*
 * Fills one scoreboard row: the name, the score for the given progress, colours that depend on
 * whether the row is the player's and whether it is above the threshold, and a rank badge. SetData
 * runs these three steps in order. DoHideEffect separately tweens a covering overlay in or out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class ScoreEntryUI : MonoBehaviour
{
	[SerializeField]
	private Text nameText;
	[SerializeField]
	private Text scoreText;

	[SerializeField]
	private RectTransform scoreBadgeFirst;
	[SerializeField]
	private RectTransform scoreBadgeSecond;
	[SerializeField]
	private RectTransform scoreBadgeThird;
	[SerializeField]
	private Text scoreBadgeOtherText;

	[SerializeField]
	private CanvasGroup hideOverlay;

    [SerializeField]
    private Image bgLeft;
    [SerializeField]
    private Image bgRight;
    [SerializeField]
    private Color playerColor;
    [SerializeField]
    private Color belowThresholdColor;
    [SerializeField]
    private Color belowThresholdColorPosText;

    public void SetData(CampaignStage.ScoreboardEntryData data, int progress, bool isPlayer, int badgePos, bool aboveThreshold)
    {
        SetDisplayData(data, progress);
        SetNewVisuals(isPlayer, aboveThreshold);
        SetBadge(badgePos);
    }
		
	private void SetDisplayData(CampaignStage.ScoreboardEntryData data, int progress)
	{
		nameText.text = data.Name;

		//show total score if it is not 0
		float totalScore = data.GetTotalScore (progress);
		// A zero total score falls back to ride time with an "s" suffix, so a ride time of 12.5
		// shows "12.50 s".
		if (Mathf.Approximately (totalScore, 0)) {
			scoreText.text = data.GetRideTime (progress).ToString ("F2") + " s";
		} else
			scoreText.text = data.GetTotalScore (progress).ToString ("F2");
	}

    private void SetNewVisuals(bool isPlayer, bool aboveThreshold)
    {
        Color backgroundColor = Color.white;
        Color scoreColor = Color.white;
        Color scorePosIndicatorColor = Color.red;

        // Player above the threshold gets playerColor. Player below gets playerColor multiplied
        // component-wise by the below colour. Others above stay white with red position text.
        // Others below use the below colours.
        if (isPlayer)
        {
            if (aboveThreshold)
                backgroundColor = playerColor;
            else
            {
                backgroundColor = playerColor * belowThresholdColor;
                scoreColor = belowThresholdColor;
                scorePosIndicatorColor = belowThresholdColorPosText;
            }
        } else
        {
            if (!aboveThreshold)
            {
                backgroundColor = belowThresholdColor;
                scoreColor = belowThresholdColor;
                scorePosIndicatorColor = belowThresholdColorPosText;
            }
        }

        bgLeft.color = backgroundColor;
        bgRight.color = backgroundColor;

        scoreText.color = scoreColor;
        scoreBadgeOtherText.color = scorePosIndicatorColor;
        // The three badge graphics share the score colour.
        scoreBadgeFirst.GetComponent<Graphic>().color = scoreColor;
        scoreBadgeSecond.GetComponent<Graphic>().color = scoreColor;
        scoreBadgeThird.GetComponent<Graphic>().color = scoreColor;
    }

	public void SetBadge(int pos)
	{
		scoreBadgeFirst.gameObject.SetActive (false);
		scoreBadgeSecond.gameObject.SetActive (false);
		scoreBadgeThird.gameObject.SetActive (false);
		scoreBadgeOtherText.gameObject.SetActive (false);

		// Only positions 1 to 3 have badge graphics. Any other value, including zero or a negative
		// number, is shown as plain text.
		switch (pos) {
		case 1:
			scoreBadgeFirst.gameObject.SetActive (true);
			break;
		case 2:
			scoreBadgeSecond.gameObject.SetActive (true);
			break;
		case 3:
			scoreBadgeThird.gameObject.SetActive (true);
			break;
		default:
			scoreBadgeOtherText.gameObject.SetActive (true);
				scoreBadgeOtherText.text = pos.ToString ();
			break;
		}
	}

	public void DoHideEffect(bool forward)
	{
		StartCoroutine (DoHideEffectCoroutine (forward));
	}

	public IEnumerator DoHideEffectCoroutine(bool forward)
	{
		// Forward tweens the overlay from 0 to 1, otherwise from 1 to 0, using the same
		// half-second easing either way.
		yield return new WaitForTween(TweenTG.Tween (hideOverlay, forward ? 0 : 1, forward ? 1 : 0, -0.5f, Easing.Mode.InOutBack));
	}
}
