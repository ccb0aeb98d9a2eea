/*
 * Shows one score with its label. The selected entry gets the highlight colour and is covered by a
 * white hider image, which Reveal fades out.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;
using static IxroNix.Easing;

public class CampaignScoreSummaryPieceUI : MonoBehaviour
{
    [SerializeField]
    private Image background = default;
    [SerializeField]
    private Image hider = default;
    [SerializeField]
    private Text scoreText = default;
    [SerializeField]
    private Text labelText = default;
    [SerializeField]
    private Color selectedColor = default;

    public void Set(float score, string label, bool selected)
    {
        // The converted score is formatted with at least two integer digits and exactly two
        // decimals, e.g. 7.5 becomes 07.50.
        scoreText.text = TournamentSession.BullRidefyScore(score).ToString("00.00");
        labelText.text = label;

        if (selected)
        {
            background.color = selectedColor;
            scoreText.color = Color.white;
            hider.gameObject.SetActive(true);
            hider.color = Color.white;
        }
        else
        {
            background.color = Color.white;
            scoreText.color = Color.black;
            hider.gameObject.SetActive(false);
        }
    }

    public void Reveal()
    {
        // Tweens the hider's alpha from 1 to 0.
        TweenTG.Tween(hider, Channel.alpha, 1f, 0f, -1f, Mode.Linear);
    }
}
