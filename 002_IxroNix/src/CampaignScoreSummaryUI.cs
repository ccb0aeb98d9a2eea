/*
 * Fills a fixed row of score displays and later reveals the one marked as selected.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignScoreSummaryUI : MonoBehaviour
{
    [SerializeField]
    private List<CampaignScoreSummaryPieceUI> displays = default;

    private int lastSelected = -1;

    public void Set(List<float> scores, List<string> labels, int selected)
    {
        lastSelected = selected;

        // Only as many entries are set as the shortest of scores, labels and displays; any extra
        // displays keep their previous contents.
        for(int i = 0; i < Mathf.Min(scores.Count, labels.Count, displays.Count); i++)
        {
            displays[i].Set(scores[i], labels[i], selected == i);
        }
    }

    public void Reveal()
    {
        // Nothing is revealed before Set is called, or when the selected index was negative.
        if (lastSelected < 0)
            return;

        displays[lastSelected].Reveal();
    }
}
