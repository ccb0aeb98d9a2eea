/*
 * Switches an inventory screen between a rider stable view and a bull stable view, showing one at
 * a time and styling the matching tab button as active. Clicking a tab disables both buttons. The
 * only code here that makes them clickable again is the listener on the shown view's
 * OnTweenInDone, which re-enables the other tab's button after a delayed invoke and leaves the
 * current tab disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InventoryPanel : BasePanelUI
{
    public RiderStableView riderStablePanel;
    public BullStableView bullStablePanel;

    public Button                               ridersButton;
    public Button                               bullsButton;
    public Text                                 ridersButtonText, bullButtonText;
    public Sprite                               activeTabButtonSprite;
    public Sprite                               idleTabButtonSprite;
    public Outline                              ridersButtonOutlineText, bullButtonOutlineText;


    void Awake()
    {
        ridersButton.onClick.AddListener(SetViewToRider);
        bullsButton.onClick.AddListener(SetViewToBulls);
        // The button re-enabled belongs to the other tab, so a finished rider view unlocks only
        // the bulls button, and the rider button stays off while its own view is shown.
        riderStablePanel.OnTweenInDone.AddListener(() =>
        {
            StartCoroutine(IxroNix.UtilityTG.DelayedInvoke(1, () => { bullsButton.interactable = true; }));
        });
        bullStablePanel.OnTweenInDone.AddListener(() =>
        {
            StartCoroutine(IxroNix.UtilityTG.DelayedInvoke(1, () => { ridersButton.interactable = true; }));
        });
    }

    protected override void OnTweenInBegin()
    {
        // Every opening of the panel starts on the rider tab and plays that tab's click sounds.
        SetViewToRider();
    }

    protected override void OnTweenOutBegin()
    {
        riderStablePanel.SetActive(false);
    }

    protected override void OnTweenOutComplete()
    {
        base.OnTweenOutComplete();
    }

    private void SetViewToRider()
    {
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.SelectRidersInventory);
        riderStablePanel.SetActive(true);
        bullStablePanel.SetActive(false);
        // Both buttons stay locked until the newly shown view finishes tweening in, so the tabs
        // can't be switched again mid-transition.
        ridersButton.interactable = false;
        bullsButton.interactable = false;

        ridersButton.image.sprite = activeTabButtonSprite;
        bullsButton.image.sprite = idleTabButtonSprite;

        // The active tab gets white text with a black outline, and the idle tab gets the inverse.
        ridersButtonText.color = Color.white;
        bullButtonText.color = Color.black;

        ridersButtonOutlineText.effectColor = Color.black;
        bullButtonOutlineText.effectColor = Color.white;
    }

    private void SetViewToBulls()
    {
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.BullGrunt);
        riderStablePanel.SetActive(false);
        bullStablePanel.SetActive(true);
        ridersButton.interactable = false;
        bullsButton.interactable = false;

        ridersButton.image.sprite = idleTabButtonSprite;
        bullsButton.image.sprite = activeTabButtonSprite;

        ridersButtonText.color = Color.black;
        bullButtonText.color = Color.white;

        ridersButtonOutlineText.effectColor = Color.white;
        bullButtonOutlineText.effectColor = Color.black;
    }
}
