/*
 * Each time the panel is enabled, it waits for an active tournament session and fills the bull and
 * rider controllers from the session pools. Where the mode is selectable, it wires each stats
 * panel's next and previous to its controller, then picks an initial entity and shows the
 * selection. After 1.5 s it pops in the ride button and plays three bull grunts at random gaps.
 * The ride button writes the controllers' current choices back into the session.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using IxroNix;

public class SelectionPanel : MonoBehaviour
{
    public EntitySelectionController bullSelectionController;
    public EntitySelectionController riderSelectionController;
    public BullStatsPanel bullStatsPanel;
    public RiderStatsPanel riderStatsPanel;
    public GameObject selectionGameObject;

    public Button rideButton;

    void Awake()
    {
        // Stats panels are assigned in Awake, before the OnEnable coroutine fills the controllers
        // that update them. The ride button starts hidden until SelectionProcess reveals it.
        bullSelectionController.statsPanel = bullStatsPanel;
        riderSelectionController.statsPanel = riderStatsPanel;
        rideButton.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        if (selectionGameObject != null)
        {
            selectionGameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        // Deactivating the GameObject stops this coroutine, so it restarts from the top on every
        // enable.
        StartCoroutine(SelectionProcess());
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    IEnumerator SelectionProcess()
    {
        // wait until the session manager is ready
        while (TournamentManager.Instance.ActiveSession == null)
        {
            yield return 1;
        }

        TournamentSession activeSession = TournamentManager.Instance.ActiveSession;
        AudioManager.Instance.PlayPiece(AudioManager.Effect.Wham_Cheer);
        
        PopulateSelectionControllers(activeSession);
        SetupPanels(activeSession);
        SetInitialSelection(activeSession);
        selectionGameObject.SetActive(true);

        // The ride button appears only after this 1.5 s delay.
        yield return new WaitForSeconds(1.5f);

        rideButton.gameObject.SetActive(true);
        // Scales from 0 to 1.1 in 0.3 s, then back to 1 in another 0.3 s, giving an overshoot pop.
        TweenTG.Tween(rideButton.transform, TransformVector3.Scale, Vector3.zero, Vector3.one * 1.1f, 0.3f, Easing.Mode.EASE_OUT_CUBIC,
            ()=>
        {
            TweenTG.Tween(rideButton.transform, TransformVector3.Scale, Vector3.one * 1.1f, Vector3.one, 0.3f, Easing.Mode.EaseInQuadratic);
        });

        // bull grunt stuff
        int gruntCount = 0;
        // Three grunts, each after a 0.5 to 2 s wait, so the grunts span 1.5 to 6 s in total.
        while (gruntCount < 3)
        {
            gruntCount++;
            yield return new WaitForSeconds(Random.Range(0.5f,2f));
            AudioManager.Instance.PlayPiece(AudioManager.Effect.BULL_GRUNT);
        }
    }

    public void OnRideButton()
    {
        AudioManager.Instance.PlayPiece(AudioManager.UI.GenericButton);
        // The controllers return untyped entity data, so each result is cast to its concrete stats
        // type.
        TournamentManager.Instance.ActiveSession.SetSelectedBull((BullStats)bullSelectionController.GetSelectedEntityData());
        TournamentManager.Instance.ActiveSession.SetSelectedRider((RiderStats)riderSelectionController.GetSelectedEntityData());
    }

    void PopulateSelectionControllers(TournamentSession session)
    {
        var riderPool = session.riderPool;
        var bullPool = session.bullPool;

        // Runs to the longer pool's length and adds only where the index is in range and the mode
        // is selectable. With 4 riders and 2 bulls, riders are added for 0 to 3 and bulls for 0 to
        // 1.
        for (int i = 0; i < riderPool.Count || i < bullPool.Count; i++)
        {
            if (i < riderPool.Count && session.riderSelectionMode == TournamentSession.SelectionMode.selectable)
            {
                riderSelectionController.AddSelectable(riderPool[i]);
                // Each SetEntity leaves the last added entity current. SetInitialSelection
                // overrides this afterwards.
                riderSelectionController.SetEntity(riderPool[i]);
            }
            if (i < bullPool.Count && session.bullSelectionMode == TournamentSession.SelectionMode.selectable)
            {
                bullSelectionController.AddSelectable(bullPool[i]);
                bullSelectionController.SetEntity(bullPool[i]);
            }
        }
    }

    void SetupPanels(TournamentSession session)
    {
        if (session.riderSelectionMode == TournamentSession.SelectionMode.selectable)
        {
            // Next and previous buttons are wired only for selectable modes.
            riderStatsPanel.SetSelectable(riderSelectionController.Next, riderSelectionController.Prev);
        }

        if (session.bullSelectionMode == TournamentSession.SelectionMode.selectable)
        {
            bullStatsPanel.SetSelectable(bullSelectionController.Next, bullSelectionController.Prev);
        }
    }

    /// <summary>
    /// Selectable modes pick randomly among the pooled entities. Otherwise the session picks one at
    /// random, and it is the only entity this panel adds to that controller.
    /// </summary>
    void SetInitialSelection(TournamentSession session)
    {
        if (session.riderSelectionMode == TournamentSession.SelectionMode.selectable)
        {
            riderSelectionController.SetRandomEntity();
        }
        else
        {
            var entity = session.GetRandomRiderFromSelection();

            riderSelectionController.AddSelectable(entity);
            riderSelectionController.SetEntity(entity);

        }

        if (session.bullSelectionMode == TournamentSession.SelectionMode.selectable)
        {
            bullSelectionController.SetRandomEntity();
        }
        else
        {
            var entity = session.GetRandomBullFromSelection();

            bullSelectionController.AddSelectable(entity);
            bullSelectionController.SetEntity(entity);
        }
    }
}
