/*
 * Fills one achievement badge from an Achievement: icon, title, points and a cleared or locked
 * look, plus an optional progress overlay and connector. Every state-dependent element is set in
 * both branches, and the connector is reset each call, so the same badge can be refilled with
 * different data. On the first call the icon gets its own material copy, so the _Grayscale value
 * set here changes only this badge.
 */
using UnityEngine;
using UnityEngine.UI;

using IxroNix;

public class BuckleObjectUI : MonoBehaviour
{
    // General
    [SerializeField]
    private Image buckleIcon;
    [SerializeField]
    private Text buckleTitle;

    [SerializeField]
    private CanvasGroup contentCanvasGroup;

    // Completion
    [SerializeField]
    private RectTransform progressOverlay;
    [SerializeField]
    private Slider progressSlider;
    [SerializeField]
    private Text progressText;

    // Points
    [SerializeField]
    private RectTransform pointsBGLocked;
    [SerializeField]
    private RectTransform pointsBGCleared;
    [SerializeField]
    private Text pointsText;

    [SerializeField]
    private Image mainBG;

    // Connector
    [SerializeField]
    private Image connectorBase;
    [SerializeField]
    private Image connectorLinkIcon;

    // Clickable
    [SerializeField]
    private Button clickable;
    public Button Clickable { get { return clickable; } }

    // Colors and Sprites
    [SerializeField]
    private Sprite lockedBG;
    [SerializeField]
    private Sprite clearedBG;
    [SerializeField]
    private Color lockedColor;
    [SerializeField]
    private Color clearedColor;
    [SerializeField]
    private float lockedAlpha;

    private Material materialInstance;

    public void SetData(AchievementsManager.Achievement achievementData, bool showProgressOverlay, bool showConnector, bool showConnectorLink)
    {
        // Get Icon
        Sprite icon = AchievementsManager.GetSprite(achievementData);

        // A missing sprite hides the icon instead of showing an empty image.
        if (icon != null)
        {
            buckleIcon.enabled = true;
            buckleIcon.sprite = icon;
        }
        else
        {
            buckleIcon.enabled = false;
        }

        buckleTitle.text = achievementData.Title.ToUpperInvariant();

        // Set this object's material to be unique and editable
        if (materialInstance == null)
        {
            // The copy is created once and reused, and later calls only change its _Grayscale
            // value.
            materialInstance = new Material(buckleIcon.material);
            buckleIcon.material = materialInstance;
        }

        pointsText.text = achievementData.Points.ToString();

        if (achievementData.IsCleared)
        {
            mainBG.sprite = clearedBG;
            contentCanvasGroup.alpha = 1f;

            materialInstance.SetFloat("_Grayscale", 0f);

            progressOverlay.gameObject.SetActive(false);
            pointsBGCleared.gameObject.SetActive(true);
            pointsBGLocked.gameObject.SetActive(false);
            connectorBase.color = clearedColor;
        }
        else
        {
            mainBG.sprite = lockedBG;
            contentCanvasGroup.alpha = lockedAlpha;

            materialInstance.SetFloat("_Grayscale", 1f);

            pointsBGCleared.gameObject.SetActive(false);
            pointsBGLocked.gameObject.SetActive(true);
            connectorBase.color = lockedColor;

            if (showProgressOverlay)
            {
                progressOverlay.gameObject.SetActive(true);
                // For example, 3 of 10 gives a slider value of 0.3 and the text "3/10". With an
                // Incremental of 0, this float division produces infinity or NaN rather than
                // throwing.
                progressSlider.value = (float)achievementData.LocalProgress / (float)achievementData.Incremental;
                progressText.text = string.Format("{0}/{1}", achievementData.LocalProgress, achievementData.Incremental);
            }
            else
            {
                progressOverlay.gameObject.SetActive(false);
            }
        }

        // Both connector parts are switched off first, so the flags below can only switch them on.
        connectorBase.enabled = false;
        connectorLinkIcon.enabled = false;

        if (showConnector)
        {
            connectorBase.enabled = true;

            if (showConnectorLink)
            {
                connectorLinkIcon.enabled = true;
                // A link overrides the colour chosen above and always uses lockedColor, even on
                // cleared badges. showConnectorLink has no effect unless showConnector is set.
                connectorBase.color = lockedColor;
            }
        }
    }
}
