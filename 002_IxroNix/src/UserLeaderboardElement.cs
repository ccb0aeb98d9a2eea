/*
 * Fills one leaderboard row from a PlayFab PlayerLeaderboardEntry, showing rank, name and score.
 * Every text colour, bar colour and sprite is first reset to its default, so a reused row does not
 * keep player styling from an earlier call. When the row belongs to the current player, it then
 * gets the active sprite, the indicator and the "you" label.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class UserLeaderBoardElement : MonoBehaviour {

    public int position;
    public List<Text> fieldTexts;
    public List<Color> defaultColors;
    public List<Color> userColors;

    public Sprite activeSprite;
    public Sprite idleSprite;

    public Image leftBar;
    public Image centerBar;
    public Image rightBar;

    public Color defaultColor;
    public Color userColor;

    public GameObject playerIndicator;
    public Text youText;

    public void SetData(PlayerLeaderboardEntry entry, bool isPlayer)
    {
        // fieldTexts and defaultColors each need at least three entries, in the order rank, name
        // and score.
        fieldTexts[0].text = entry.Position.ToString();
        fieldTexts[1].text = ParseName(entry.DisplayName, entry.PlayFabId);
        fieldTexts[2].text = entry.StatValue.ToString();

        fieldTexts[0].color = defaultColors[0];
        fieldTexts[1].color = defaultColors[1];
        fieldTexts[2].color = defaultColors[2];

        leftBar.color = defaultColor;
        centerBar.color = defaultColor;
        rightBar.color = defaultColor;

        rightBar.sprite = idleSprite;

        playerIndicator.SetActive(false);
        youText.gameObject.SetActive(false);
        if (isPlayer)
        {
            rightBar.sprite = activeSprite;

            playerIndicator.SetActive(true);
            youText.gameObject.SetActive(true);
        }
    }

    private string ParseName(string displayName, string playfabId)
    {
        if (string.IsNullOrEmpty(displayName))
        {
            // If displayName is null, return playfab ID
            return playfabId;
        }

        // Both strings need at least four characters before Substring(0, 4) can be taken without
        // throwing.
        if(displayName.Length >= 4 && playfabId.Length >= 4)
        {
            // Note: temporarily remove tag from displaynamee (account for PlayFab failed login)
            if (displayName.Substring(0, 4) == playfabId.Substring(0, 4))
            {


                // remove tag from displayName
                return displayName.Substring(4);
            }
        }

        // otherwize, return as is
        return displayName;
    }
}
