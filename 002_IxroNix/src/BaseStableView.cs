/*
 * Base panel for a side-scrolling selection screen. Start hides the background and selection row,
 * then calls Init, which lets a subclass build its buy panel. Showing the panel waits in
 * TweenInPanel until isPlayfabInitiated is true, then reveals the row and main GUI and asks the
 * subclass for a default entity. Hiding runs in reverse and waits for TweenOutCurrentEntity before
 * hiding the background. Subclasses fill in the virtual hooks and call SetEntity and
 * SetScrollPosition as the selection changes.
 */
using System.Collections;
using UnityEngine;
using IxroNix;
using UnityEngine.UI;

// NOTE: this base is meant for a 2D side scrolling UI

public class BaseStableView : BasePanelUI
{
    public GameObject backgroundObject;

    /// <summary>
    /// TweenInPanel polls this once per frame and reveals nothing until it is true.
    /// </summary>
    protected bool isPlayfabInitiated = false;

    protected Rect cameraPixelRect;
    public Camera stableCamera;
    public GameObject mainGuiObjects;
    public SelectionRow selectionRow;

    public StableViewBuyPanel buyPanel;

    public PlayFabEntityData entityStats;
    public ScrollRect scrollRect;

    /// <summary>
    /// While true, SetEntity returns at once and skips even the buy panel update.
    /// </summary>
    protected bool TweenInModelInProgress = false;

    protected void Start()
    {
        backgroundObject.SetActive(false);
        selectionRow.SetActive(false);

        Init();
    }

    protected virtual void SetUpBuyPanel() { }

    protected void SetScrollPosition(int selectedIndex, int selectionCount)
    {
        float horizontalStartPos = scrollRect.horizontalNormalizedPosition;
        // Maps an index to a normalized scroll position: with 5 selections, index 2 gives 1/4 * 2
        // = 0.5. With one selection the divisor is zero, so the float math gives infinity, or NaN
        // for index 0.
        float horizontalEndPos = 1.0f / (selectionCount - 1) * selectedIndex;
        // The start position is captured once, so the 0.7 second tween eases from wherever the
        // view was when called to the target, with a bounce at the end.
        TweenTGManager.Instance.StartTween(0.7f, (float f) =>
        {
            scrollRect.horizontalNormalizedPosition = EasingUtility.Interpolate(horizontalStartPos, horizontalEndPos, f, IxroNix.Easing.Mode.OutBounce);
        });
    }

    protected virtual void Init()
    {
        SetUpBuyPanel();
    }

    protected override void OnTweenInBegin()
    {
        backgroundObject.SetActive(true);
        
        RefreshSelectionButtons();
        base.OnTweenInBegin();
    }

    protected virtual void RefreshSelectionButtons()
    {
    }

    protected override IEnumerator TweenInPanel()
    {
        // In a Unity coroutine, yielding a plain value like 1 resumes on the next frame.
        while (!isPlayfabInitiated)
        {
            yield return 1;
        }
        selectionRow.SetActive(true);
        mainGuiObjects.SetActive(true);
        SetDefaultEntity();
    }

    void OnEnable()
    {
        backgroundObject.SetActive(true);
    }

    void OnDisable()
    {
        // Unity's null check also treats a destroyed object as null, so this skips the call when
        // the background is already gone.
        if (backgroundObject != null)
        {
            backgroundObject.SetActive(false);
        }
    }

    protected override void OnTweenOutComplete()
    {
        base.OnTweenOutComplete();
    }

    private void SetCameraViewPort()
    {
        stableCamera.pixelRect = cameraPixelRect;
    }

    protected virtual void SetDefaultEntity()
    {

    }

    protected override void OnTweenInComplete()
    {
        base.OnTweenInComplete();
    }

    protected override IEnumerator TweenOutPanel()
    {
        selectionRow.SetActive(false);
        
        mainGuiObjects.SetActive(false);
        // The background stays visible until the subclass's entity tween-out has finished.
        yield return TweenOutCurrentEntity();
        backgroundObject.SetActive(false);
    }

    protected virtual IEnumerator TweenOutCurrentEntity()
    {
        yield return null;
    }

    /// <summary>
    /// Stats already shown are passed to the buy panel again; only the stored entityStats
    /// assignment is skipped. The object casts force a reference comparison, bypassing any
    /// overloaded equality operator.
    /// </summary>
    protected virtual void SetEntity(AthleteEntityData stats)
    {
        if (TweenInModelInProgress)
        {
            return;
        }
        buyPanel.SetStats(stats);
        if ((object)entityStats == (object)stats)
        {
            return;
        }
        entityStats = stats;
    }
}
