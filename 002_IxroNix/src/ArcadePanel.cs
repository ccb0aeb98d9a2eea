/*
 * Lets the player pick one owned bull and one owned rider for an arcade ride, then hands that pair
 * to the tournament manager. Each time the panel tweens in, TweenInPanel rebuilds the shared
 * arcadeSession from what the player currently owns, fills both selection controllers from its
 * pools, and links the stats panels' arrows to those controllers. A separate coroutine waits until
 * every lineup asset has loaded, then picks a random bull and rider. The ride button appears after
 * a short delay, and pressing it copies the controllers' choices into the session. Tweening out
 * clears both controllers so the next opening starts empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class ArcadePanel : BasePanelUI
{
    /// <summary>
    /// Awake gives each controller its matching stats panel; every later selection change goes
    /// through these two controllers.
    /// </summary>
    public EntitySelectionController bullSelectionController;
    public EntitySelectionController riderSelectionController;

    public BullStatsPanel bullStatsPanel;
    public RiderStatsPanel riderStatsPanel;
    public GameObject selectionGameObject;


    public Button rideButton;
    public Button randomButton;

    public Button nextRiderbutton;
    public Button nextBullButton;
    public Button prevRiderbutton;
    public Button prevBullButton;

    /// <summary>
    /// Created on the first tween-in and reused afterwards; later calls to UpdateArcadeSession only
    /// replace its pools.
    /// </summary>
    private TournamentSession arcadeSession;

    #region MONOBEHAVIOUR IMPLEMENTATIONS

    /// <summary>
    /// The ride and random buttons start hidden; TweenInPanel later reveals only the ride button,
    /// after its delay.
    /// </summary>
    private void Awake()
    {
        // Initial setup.
        bullSelectionController.statsPanel = bullStatsPanel;
        riderSelectionController.statsPanel = riderStatsPanel;

        rideButton.onClick.AddListener(OnRideButton);
        rideButton.gameObject.SetActive(false);

        randomButton.onClick.AddListener(OnRandomizeButton);
        randomButton.gameObject.SetActive(false);
        nextRiderbutton.onClick.AddListener(OnNextRiderbutton);
        nextBullButton.onClick.AddListener(OnNextBullbutton);
        prevRiderbutton.onClick.AddListener(OnPrevRiderbutton);
        prevBullButton.onClick.AddListener(OnPrevBullbutton);
    }

    #endregion

    private void OnNextRiderbutton()
    {
        riderSelectionController.Next();
    }

    private void OnPrevRiderbutton()
    {
        riderSelectionController.Prev();
    }

    private void OnNextBullbutton()
    {
        bullSelectionController.Next();
    }

    private void OnPrevBullbutton()
    {
        bullSelectionController.Prev();
    }

    /// <summary>
    /// Builds the session once, with both selection modes set to selectable and gameplay settings
    /// loaded from the resource manager. It re-reads the owned bulls and riders on every call, so
    /// anything bought since the panel last opened shows up.
    /// </summary>
    private void UpdateArcadeSession()
    {
        // Update the session with current ownership changes.
        if(arcadeSession == null)
        {
            arcadeSession = new TournamentSession("VanModeArena");

            // Setup for arcade.
            arcadeSession.bullSelectionMode = TournamentSession.SelectionMode.selectable;
            arcadeSession.riderSelectionMode = TournamentSession.SelectionMode.selectable;
            arcadeSession.SetGameplaySettings(SingletonBehaviour<ResourceManager>.Instance.LoadAsset<GameplaySettings>(ResourceManager.PredefinedAsset.SETTINGS_GAMEPLAY));
        }

        List<BullStats> ownedBulls = SingletonBehaviour<BullsDataManager>.Instance.GetOwnedEntities();
        List<RiderStats> ownedRiders = SingletonBehaviour<RiderDataManager>.Instance.GetOwnedEntities();

        // The arrows are only useful when there is something to cycle through. For example, with
        // one owned bull and three owned riders, both bull arrows are hidden and both rider arrows
        // are shown.
        prevBullButton.gameObject.SetActive(ownedBulls.Count > 1);
        nextBullButton.gameObject.SetActive(ownedBulls.Count > 1);
        prevRiderbutton.gameObject.SetActive(ownedRiders.Count > 1);
        nextRiderbutton.gameObject.SetActive(ownedRiders.Count > 1);

        arcadeSession.SetBullPool(ownedBulls);
        arcadeSession.SetRiderPool(ownedRiders);

        // Starts loading each lineup asset here; SetInitialSelection polls
        // FinishedLoadingLineupAsset on these same entities before it makes a pick.
        for(int i = 0; i < ownedBulls.Count; ++i)
            ownedBulls[i].PreloadLineupAsset();

        for(int i = 0; i < ownedRiders.Count; ++i)
            ownedRiders[i].PreloadLineupAsset();
    }

    #region TWEENING
    protected override void OnTweenInBegin()
    {
        selectionGameObject.SetActive(true);
    }

    /// <summary>
    /// Clears both controllers after the panel is hidden, so the next tween-in repopulates them
    /// from scratch. The base hook is called last.
    /// </summary>
    protected override void OnTweenOutComplete()
    {
        selectionGameObject.SetActive(false);
        riderSelectionController.ClearSelection();
        bullSelectionController.ClearSelection();

        base.OnTweenOutComplete();
    }

    /// <summary>
    /// The order matters: the session must be refreshed before PopulateSelectionControllers reads
    /// its pools. SetInitialSelection runs as its own coroutine so that asset loading does not hold
    /// up the button reveal below.
    /// </summary>
    protected override IEnumerator TweenInPanel()
    {
        UpdateArcadeSession();
        PopulateSelectionControllers(arcadeSession);
        SetupPanels(arcadeSession);
        StartCoroutine(SetInitialSelection(arcadeSession));

        SingletonBehaviour<AudioManager>.Instance.PlayPiece<AudioManager.Effect>(AudioManager.Effect.Wham_Cheer, false);

        rideButton.gameObject.SetActive(false);
        randomButton.gameObject.SetActive(false);

        // The ride button stays hidden for 1.5 s. It then scales from 0 to 1.1 over 0.3 s with a
        // back ease, and settles to 1 over another 0.3 s.
        yield return new WaitForSeconds(1.5f);

        rideButton.gameObject.SetActive(true);
        rideButton.interactable = true;

        // ButtonBounceIn.
        TweenTG.Tween(rideButton.transform, TransformVector3.Scale, Vector3.zero, Vector3.one * 1.1f, 0.3f, Easing.Mode.BackEaseOut, () => {
            TweenTG.Tween(rideButton.transform, TransformVector3.Scale, Vector3.one * 1.1f, Vector3.one, 0.3f, Easing.Mode.SineInOut);
        });

        // Plays three grunts, each after a random wait of 0.5–2 s, so the last one lands between
        // 1.5 and 6 s after the button appears.
        int gruntCount = 0;
        while(gruntCount < 3)
        {
            gruntCount++;
            yield return new WaitForSeconds(Random.Range(0.5f, 2f));
            SingletonBehaviour<AudioManager>.Instance.PlayPiece<AudioManager.Effect>(AudioManager.Effect.BULL_GRUNT, false);
        }
    }

    #endregion
    #region NETWORKING
    private void OnRandomizeButton()
    {
        bullSelectionController.SetRandomEntity();
        riderSelectionController.SetRandomEntity();
    }

    /// <summary>
    /// Turning interactable off blocks a second press; the next tween-in turns it back on. The
    /// casts expect the controllers to hold only BullStats and RiderStats, which is what
    /// PopulateSelectionControllers adds. The selection must be stored before
    /// PrepareTournamentSession is called, and the analytics event reads the names back from the
    /// session.
    /// </summary>
    private void OnRideButton()
    {
        rideButton.interactable = false;

        SingletonBehaviour<AudioManager>.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.GenericButton, false);

        arcadeSession.SetSelectedBull((BullStats)bullSelectionController.GetSelectedEntityData());
        arcadeSession.SetSelectedRider((RiderStats)riderSelectionController.GetSelectedEntityData());
        SingletonBehaviour<TournamentManager>.Instance.PrepareTournamentSession(arcadeSession);

        JSONObject param = new JSONObject();
        param.AddField("Rider", arcadeSession.selectedRider.name);
        param.AddField("Bull", arcadeSession.selectedBull.name);
        SingletonBehaviour<PlayFabManager>.Instance.SendPlayfabEvent("arcadesession_started", param);
    }
    #endregion

    /// <summary>
    /// A single loop runs up to the length of the longer pool, and each list is guarded by its own
    /// index check. For example, with 3 riders and 5 bulls the loop runs 5 times, and riders are
    /// added only at i = 0..2. Entities are added only when that pool's mode is selectable, which
    /// UpdateArcadeSession sets for both.
    /// </summary>
    private void PopulateSelectionControllers(TournamentSession session)
    {
        List<RiderStats> riders = session.riderPool;
        List<BullStats> bulls = session.bullPool;

        // Clearing first stops entities from a previous opening piling up in the controllers.
        riderSelectionController.ClearSelection();
        bullSelectionController.ClearSelection();
        for(int i = 0; i < riders.Count || i < bulls.Count; ++i)
        {
            if(i < riders.Count && session.riderSelectionMode == TournamentSession.SelectionMode.selectable)
                riderSelectionController.AddSelectable(riders[i]);

            if(i < bulls.Count && session.bullSelectionMode == TournamentSession.SelectionMode.selectable)
                bullSelectionController.AddSelectable(bulls[i]);
        }
    }

    private void SetupPanels(TournamentSession session)
    {
        // Passes each controller's Next and Prev as delegates, so the stats panels can step the
        // selection themselves.
        riderStatsPanel.SetSelectable(riderSelectionController.Next, riderSelectionController.Prev);
        bullStatsPanel.SetSelectable(bullSelectionController.Next, bullSelectionController.Prev);
    }

    /// <summary>
    /// Resets both stats panels, then waits a frame at a time until every bull asset and then every
    /// rider asset reports loaded. Only then does it pick at random. An empty pool counts as loaded
    /// straight away.
    /// </summary>
    private IEnumerator SetInitialSelection(TournamentSession session)
    {
        bullStatsPanel.SetInitial();
        riderStatsPanel.SetInitial();

        // Each check returns true once every entity in its pool has finished loading. The loops
        // below wait while it is false.
        System.Func<bool> areBullAssetsLoaded = () =>
        {
            List<BullStats> possibleBulls = arcadeSession.bullPool;
            for(int i = 0; i < possibleBulls.Count; i++)
            {
                if(!possibleBulls[i].FinishedLoadingLineupAsset())
                    return false;
            }

            return true;
        };

        System.Func<bool> areRiderAssetsLoaded = () =>
        {
            List<RiderStats> possibleRiders = arcadeSession.riderPool;
            for(int i = 0; i < possibleRiders.Count; i++)
            {
                if(!possibleRiders[i].FinishedLoadingLineupAsset())
                    return false;
            }

            return true;
        };

        while(!areBullAssetsLoaded())
        {
            yield return 1;
        }

        while(!areRiderAssetsLoaded())
        {
            yield return 1;
        }

        bullSelectionController.SetRandomEntity();
        riderSelectionController.SetRandomEntity();
    }
}
