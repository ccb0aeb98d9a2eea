/*
 * Builds a horizontally scrolling campaign map and lets the player drag it with momentum and
 * elastic edges. Until a build succeeds, each enable runs RefreshCoroutine. It waits for stage
 * data, fetches progress and reward catalog items, then creates a point and background per stage,
 * sizes the draggable area, draws unlocked and locked lines and focuses the latest stage. Drag
 * events accumulate a pointer offset, which Update turns into a per-frame velocity that it decays,
 * caps and springs back inside the constraints.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

using EventTriggerType = UnityEngine.EventSystems.EventTriggerType;
using IxroNix;

public class MapPanel : BasePanelUI
{
    /// <summary>
    /// Its EventTrigger supplies the BeginDrag, Drag and EndDrag events wired in Start.
    /// </summary>
    [SerializeField] private RectTransform          dragListener;

    [Tooltip("How much in pixels (at canvas resolution) beyond the edge you can drag if elastic")]
    [SerializeField] int                            dragLeeway          = 100;
    [SerializeField] bool                           elasticX            = true;
    [SerializeField] bool                           elasticY            = false;
    [Tooltip("Smoothtime in SmoothDamp (lower = harder)")]
    [SerializeField] float                          elasticity          = 1f;
    [Tooltip("How quickly the velocity decreases (higher = faster)")]
    [SerializeField] float                          velocityFalloffFactor           = 5f;
    [Tooltip("Squared velocity magnitude below this snaps to 0")]
    [SerializeField] float                          velocityFalloffThresholdSqr     = 1f;

    [SerializeField] private RectTransform          BGHolder;
    [SerializeField] private MapPointBG             BGPrefab;

    [SerializeField] private RectTransform          dragRoot;

    [SerializeField] private UICanvasGroupAlphaFader loadingOverlayFader;
    [SerializeField] private RectTransform          loadingOverlayVisible;
    [SerializeField] private RectTransform          loadingOverlayError;
    [SerializeField] private UIConnectionLineRenderer connectionLineRenderer;
    [SerializeField] private UIConnectionLineRenderer connectionLineRendererLocked;

    [SerializeField] private Text                   loadingText;
    [SerializeField] private Text                   errorLoadingText;
    [SerializeField] private Text                   errorLoadingSubText;

    [SerializeField] private MapPoint               mapPointPrefab;

    List<MapPoint>                                  mapPoints = new List<MapPoint>();

    private bool                                    isDraggingMap;
    Vector2                                         constraintsMin = new Vector2();
    Vector2                                         constraintsMax = new Vector2();
    private bool                                    canDragMap = true;
    private UnityEngine.RectTransform               canvasRect;
    private Vector2                                 anchoredPositionStart = new Vector2();
    private Vector2                                 activeDragDistance = new Vector2();
    /// <summary>
    /// Displacement applied to dragRoot each frame, not a per-second rate. It is recomputed every
    /// frame while dragging and carries the last step as momentum after release.
    /// </summary>
    private Vector2                                 velocity = new Vector2();
    /// <summary>
    /// The point to focus when the map is shown: the stage matching progress if there is one,
    /// otherwise the first stage built.
    /// </summary>
    private MapPoint                                last;

    /// <summary>
    /// Filled once by a successful reward fetch and reused by later refreshes. It stays null after
    /// a failure, so the next refresh fetches again.
    /// </summary>
    private List<CatalogItem> cachedRewardItems = null;
    private bool mapUpdated = false;


    IEnumerator RefreshCoroutine()
    {
        // Cleared first so that if the object is disabled partway, which stops its coroutines, the
        // next OnEnable starts the build over.
        mapUpdated = false;
        loadingOverlayFader.Group.alpha = 1;
        loadingOverlayError.gameObject.SetActive(false);
        loadingOverlayVisible.gameObject.SetActive(true);
        loadingText.text = "LOADING CAMPAIGN DATA";
        while(SingletonBehaviour<BullsDataManager>.Instance.WaitingForPlayfab())
            yield return 1;
        // Waits with no timeout until at least one stage exists, which the later reads of
        // mapPoints[0] rely on.
        while (SingletonBehaviour<CampaignDataManager>.Instance.Collection.Count <= 0)
            yield return null;

        List<CampaignStage> campaigns = SingletonBehaviour<CampaignDataManager>.Instance.Collection;
        campaigns.Sort((CampaignStage a, CampaignStage b) =>
        {
            return a.stageID.CompareTo(b.stageID);
        });

        // These defaults apply when a key is absent from the results, since TryGetValue writes 0
        // on a miss. A missing progress key is therefore set back to 1 after the lookup.
        int campaignProgress = 1;
        int campaignSubProgress = 0;
        bool progressFetchFailed = false;
        yield return SingletonBehaviour<PlayFabDataManager>.Instance.FetchUserDataValue_Int(
            new string[] { PlayFabDataManager.USERDATAKEY_CAMPAIGNPROGRESS, PlayFabDataManager.USERDATAKEY_CAMPAIGNSTAGEPROGRESS }, (Dictionary<string, int> results) => 
          {
            if (!results.TryGetValue(PlayFabDataManager.USERDATAKEY_CAMPAIGNPROGRESS, out campaignProgress)) campaignProgress = 1;
            results.TryGetValue(PlayFabDataManager.USERDATAKEY_CAMPAIGNSTAGEPROGRESS, out campaignSubProgress);
        }, (PlayFabError e) => { progressFetchFailed = true; });

        // Runs alongside the rest of the build. After a failed fetch campaignProgress is still 1,
        // so neither achievement is reported.
        StartCoroutine(CheckCampaignAchievements(campaignProgress, campaigns.Count));
        if (cachedRewardItems == null) {
            loadingText.text = "CACHING DATA";
            // Collects each reward ID once across all stages, so stages rewarding [a, b] and [b,
            // c] give [a, b, c].
            List<string> allRewardIDs = new List<string>();
            for (int i = 0; i < campaigns.Count; ++i) {
                for (int j = 0; j < campaigns[i].rewards.Count; j++) {
                    if (!allRewardIDs.Contains(campaigns[i].rewards[j])) {
                        allRewardIDs.Add(campaigns[i].rewards[j]);
                    }
                }
            }
            bool waitingForRewardItems = true;
            SingletonBehaviour<PlayFabDataManager>.Instance.GetCatalogItemsByIDs(allRewardIDs, (List<CatalogItem> results) => {
                cachedRewardItems = results;
                waitingForRewardItems = false;
            }, (PlayFabError e) => {
                SingletonBehaviour<PlayFabManager>.Instance.HandleError(e);
                Debug.LogErrorFormat("Failed to get reward items for campaigns");
                waitingForRewardItems = false;
            });
            while (waitingForRewardItems)
                yield return null;
        }
        // Reached on a failed progress fetch, or a failed reward fetch now or earlier. The coroutine
        // stops with the error overlay shown and mapUpdated still false.
        if (cachedRewardItems == null || progressFetchFailed) {
            errorLoadingText.text = "ERROR LOADING CAMPAIGN";
            errorLoadingSubText.text = "Failed to load all data. Check your connection and restart the game.";
            loadingOverlayError.gameObject.SetActive(true);
            loadingOverlayVisible.gameObject.SetActive(false);
            yield break;
        }

        loadingText.text = "LOADING CAMPAIGN DATA";
        // Removes the points and backgrounds from an earlier build. Destroy takes effect at the
        // end of the frame, so BGHolder's child count holds steady while this loop indexes through
        // it.
        for (int i = 0; i < mapPoints.Count; ++i){
            Destroy(mapPoints[i].gameObject);
        }
        mapPoints.Clear();
        for (int i = 0; i < BGHolder.childCount; ++i) {
            Destroy(BGHolder.GetChild(i).gameObject);
        }
        last = null;
        float maxX = 0;
        for (int i = 0; i < campaigns.Count; ++i){
            // With campaignProgress 3, stage 3 is Latest, lower IDs are Unlocked and higher ones
            // Locked. The background gets true only for IDs below 3.
            bool isUnlocked = campaigns[i].stageID <= campaignProgress;
            bool isLatest = campaigns[i].stageID == campaignProgress;
            float x = campaigns[i].pointX;
            float y = campaigns[i].pointY;
            MapPoint m = AddMapPoint(new Vector2(x, y));
            m.Setup(campaigns[i], campaignProgress, campaignSubProgress, cachedRewardItems);
            m.SetState(isLatest ? MapPoint.StageState.Latest : (isUnlocked? MapPoint.StageState.Unlocked : MapPoint.StageState.Locked));

            MapPointBG bg = Instantiate(BGPrefab);
            bg.SetupBG(campaigns[i], campaigns[i].stageID < campaignProgress);
            bg.transform.SetParent(BGHolder);
            RectTransform rt = bg.transform as RectTransform;
            rt.localScale = Vector3.one;
            rt.anchoredPosition = new Vector2(x, 0);

            maxX = Mathf.Max(x, maxX);

            if (last == null || isLatest)
                last = m;
            yield return null;
        }

        dragRoot.sizeDelta = new Vector2(maxX + 1400, dragRoot.sizeDelta.y);
        Vector2 newPos = dragRoot.anchoredPosition;
        // When the canvas is taller than the content, the vertical range collapses to one value: a
        // 1080 canvas and 900 content give 180 missing and y fixed at -90. Otherwise the y
        // constraints keep their previous values.
        float missingHeight = canvasRect.rect.height - dragRoot.rect.height;
        if(missingHeight > 0)
        {
            constraintsMin.y = -missingHeight * 0.5f;
            constraintsMax.y = -missingHeight * 0.5f;
            newPos.y = -missingHeight * 0.5f;
        }
        // With content 4400 wide (furthest x 3000 plus 1400), a 1920 canvas and leeway 100, x may
        // range from -2380 to -100, and the map starts at -100.
        constraintsMin.x = -(dragRoot.rect.width - canvasRect.rect.width - dragLeeway);
        constraintsMax.x = -dragLeeway;
        newPos.x = -dragLeeway;
        dragRoot.anchoredPosition = newPos;

        List<Vector2> connectionPointsUnlocked = new List<Vector2>();
        List<Vector2> connectionPointsLocked = new List<Vector2>();
        // The stage equal to progress goes into both lists, so the unlocked line ends where the
        // locked line begins.
        for(int i = 0; i < mapPoints.Count; ++i)
        {
            if (mapPoints[i].CampaignStage.stageID <= campaignProgress)
                connectionPointsUnlocked.Add(mapPoints[i].GetComponent<RectTransform>().anchoredPosition);
            if(mapPoints[i].CampaignStage.stageID >= campaignProgress) {
                connectionPointsLocked.Add(mapPoints[i].GetComponent<RectTransform>().anchoredPosition);

            }
            yield return null;
        }

        connectionLineRenderer.SetConnectionPoints(connectionPointsUnlocked);
        connectionLineRendererLocked.SetConnectionPoints(connectionPointsLocked);

        // Progress past the stage count shows the final point. Otherwise last is used, and it is
        // never null here because the build loop ran at least once.
        if(campaignProgress > campaigns.Count) {
            FocusOnMapPoint(mapPoints[mapPoints.Count - 1], 0.5f);
        } else {
            FocusOnMapPoint(last == null ? mapPoints[0] : last, 0.5f);
        }

        // Waits 0.5, the same length as the focus tween, before fading out the loading overlay.
        yield return new WaitForRealSeconds(0.5f);
        loadingOverlayFader.FadeOut(true);
        mapUpdated = true;
    }

    /// <summary>
    /// Waits for a BoosterOpener, from its static reference or a scene search, to finish checking
    /// booster packs, then waits 1 more. It then reports campaign_first once progress exceeds 1 and
    /// campaign_all once progress exceeds the stage count, for example 11 with 10 stages.
    /// </summary>
    IEnumerator CheckCampaignAchievements(int campaignProgress, int totalCampaigns) {
        BoosterOpener activeOpener = BoosterOpener.activeOpener;
        if (activeOpener == null) {
            activeOpener = FindObjectOfType<BoosterOpener>();
        }
        if (activeOpener != null) {
            activeOpener.TryCheckForBoosterpacks();
            while (activeOpener.IsCheckingBoosterPacks)
                yield return null;
        }

        yield return new WaitForRealSeconds(1);

        if (campaignProgress > 1)
            SingletonBehaviour<AchievementsManager>.Instance.ReportProgressAtomic(AchievementDefinitions.campaign_first);

        if (campaignProgress > totalCampaigns)
            SingletonBehaviour<AchievementsManager>.Instance.ReportProgressAtomic(AchievementDefinitions.campaign_all);
    }

    void Start()
    {
        // OnEnable runs before Start and launches the refresh. The refresh reads canvasRect only
        // after its per-stage yields, and by then Start has run.
        canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        EventTrigger dragEvents = dragListener.GetComponent<EventTrigger>();
        UtilityTG.AddListener<PointerEventData>(dragEvents, EventTriggerType.Drag, (PointerEventData b) => { MapDrag(b); });
        UtilityTG.AddListener<PointerEventData>(dragEvents, EventTriggerType.BeginDrag, (PointerEventData b) => { MapDragBegin(b); });
        UtilityTG.AddListener<PointerEventData>(dragEvents, EventTriggerType.EndDrag, (PointerEventData b) => { MapDragEnd(b); });
    }

    void OnEnable()
    {
        // After a successful build the map is only refocused on the saved point.
        if (!mapUpdated) {
            StartCoroutine(RefreshCoroutine());
        } else {
            FocusOnMapPoint(last == null ? mapPoints[0] : last, 0.5f);
        }
    }

    void Update()
    {
        // c1 and c2 are soft bounds: the constraints widened by dragLeeway on elastic axes, and
        // equal to them on the others.
        Vector2 anchoredPosition = dragRoot.anchoredPosition;
        Vector2 c1 = constraintsMin;
        if (elasticX) c1.x -= dragLeeway;
        if (elasticY) c1.y -= dragLeeway;
        Vector2 c2 = constraintsMax;
        if (elasticX) c2.x += dragLeeway;
        if (elasticY) c2.y += dragLeeway;


        if (isDraggingMap)
        {
            // Velocity becomes the exact step from the current position to the clamped drag
            // target, so the map follows the pointer and keeps that step as momentum on release.
            Vector2 modifier = activeDragDistance;
            Vector2 newTargetPos = anchoredPositionStart + modifier;
            newTargetPos.x = Mathf.Clamp(newTargetPos.x, c1.x, c2.x);
            newTargetPos.y = Mathf.Clamp(newTargetPos.y, c1.y, c2.y);
            Vector2 posChange = newTargetPos - dragRoot.anchoredPosition;
            velocity = posChange;
        }
        else
        {
            if(velocity.sqrMagnitude > velocityFalloffThresholdSqr * velocityFalloffThresholdSqr)
            {
                velocity *= Mathf.Max(0, (1 - (velocityFalloffFactor * Time.unscaledDeltaTime)));
            }
            else
            {
                velocity = Vector2.zero;
            }
        }

        //Cap positions by velocity
        Vector2 newPos = anchoredPosition + velocity;
        // Shrinks the step on any axis that would leave the soft bounds so that it lands exactly
        // on them.
        if(newPos.x > c2.x)
        {
            velocity.x = (c2.x) - anchoredPosition.x;
        }
        else if(newPos.x < c1.x)
        {
            velocity.x = (c1.x) - anchoredPosition.x;
        }
        if(newPos.y > c2.y)
        {
            velocity.y = (c2.y) - anchoredPosition.y;
        }else if (newPos.y < c1.y)
        {
            velocity.y = (c1.y) - anchoredPosition.y;
        }

        //Apply velocity and recalculate diff to respect true constraints
        newPos = anchoredPosition + velocity;
        Vector2 delta = newPos;
        Vector2 diff = new Vector2();
        if (elasticX)
        {
            if (delta.x > constraintsMax.x)
            {
                diff.x = constraintsMax.x - delta.x;
            }
            else if (delta.x < constraintsMin.x)
            {
                diff.x = constraintsMin.x - delta.x;
            }
        }

        if (elasticY)
        {
            if (delta.y > constraintsMax.y)
            {
                diff.y = constraintsMax.y - delta.y;
            }
            else if (delta.y < constraintsMin.y)
            {
                diff.y = constraintsMin.y - delta.y;
            }
        }


        // SmoothDamp pulls an axis that lies outside the true constraints back toward them,
        // reading and updating velocity.x as its current velocity.
        if (elasticX && diff.x != 0)
        {
            float v = velocity.x;
            delta.x = Mathf.SmoothDamp(newPos.x, newPos.x + diff.x, ref v, elasticity, Mathf.Infinity, Time.unscaledDeltaTime);
            velocity.x = v;
        }
        if (elasticY && diff.y != 0)
        {
            float v = velocity.y;
            delta.y = Mathf.SmoothDamp(newPos.y, newPos.y + diff.y, ref v, elasticity, Mathf.Infinity, Time.unscaledDeltaTime);
            velocity.y = v;
        }

        dragRoot.anchoredPosition = delta;
    }

    public void FocusOnPosition(Vector2 center, float focusTime = 1f)
    {
        Vector2 delta = dragRoot.anchoredPosition;
        // Puts center.x at the middle of the canvas width: a point at x 2000 on a 1920 canvas
        // gives -1040. Each axis is then clamped to the constraints.
        delta.x = -(center.x - canvasRect.rect.width * 0.5f);
        delta.y = -(center.y) - (canvasRect.rect.height * 0.5f);
        delta.x = Mathf.Clamp(delta.x, constraintsMin.x, constraintsMax.x);
        delta.y = Mathf.Clamp(delta.y, constraintsMin.y, constraintsMax.y);
        // Stops any drag in progress and blocks new ones until the OutElastic tween's callback
        // re-enables dragging.
        canDragMap = false;
        isDraggingMap = false;
        TweenTG.Tween(dragRoot, RectTransformVector2.AnchoredPosition, dragRoot.anchoredPosition, delta, focusTime, Easing.Mode.OutElastic, () => { canDragMap = true; });
    }

    public void FocusOnMapPoint(MapPoint point, float focusTime = 0.5f)
    {
        RectTransform pointTransform = point.transform as RectTransform;
        if(pointTransform != null)
        {
            FocusOnPosition(pointTransform.anchoredPosition, focusTime);
        }
    }

    public MapPoint AddMapPoint(Vector2 pos)
    {
        MapPoint result = Instantiate(mapPointPrefab);
        result.MapPanelManager = this;
        mapPoints.Add(result);
        // SetParent keeps world transforms by default, so scale is reset to one before the point
        // is placed at pos in dragRoot's space.
        result.transform.SetParent(dragRoot.transform);
        RectTransform r = result.transform as RectTransform;
        r.localScale = Vector3.one;
        r.anchoredPosition = pos;
        return result;
    }

    void MapDragBegin(PointerEventData e)
    {
        if (!canDragMap)
            return;

        isDraggingMap = true;
        anchoredPositionStart = dragRoot.anchoredPosition;
        activeDragDistance = Vector2.zero;
    }

    void MapDrag(PointerEventData e)
    {
        if (!isDraggingMap)
            return;

        Vector2 diff = new Vector2();
        // Converts pointer movement from screen pixels to canvas units: with a 3840-pixel screen
        // and a 1920-unit canvas, a 10-pixel move adds 5.
        diff.x = (e.delta.x / Screen.width) * canvasRect.rect.width;
        diff.y = (e.delta.y / Screen.height) * canvasRect.rect.height;
        activeDragDistance += diff;
    }

    void MapDragEnd(PointerEventData e)
    {
        isDraggingMap = false;
    }
}
