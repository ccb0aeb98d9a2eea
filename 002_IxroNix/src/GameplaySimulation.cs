/*
 * Runs one kind of timed gameplay event during a ride and reports each result back to the
 * simulation controller. StartSimulation registers input callbacks, switches on the UI for this
 * simulation type, stores the controller, bull, rider and settings references, and only then calls
 * the subclass setup. Each event runs as a coroutine hosted on simController, because this class
 * is not a MonoBehaviour. The subclass event routine uses StartEventInternal to show an optional
 * splash and start the UI, and EndEventInternal to play audio, wait on the UI, report the result
 * and clear currentEvent. StopSimulation unregisters input and cancels any running event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract class GameplaySimulation {

  /// <summary>
  /// Used as both the splash display time and the wait after it, and added in Duration, so an event
  /// whose durationTime is 2 reports 3.3.
  /// </summary>
  public const float MESSAGE_SPLASH_TIME = 1.3f;

  protected GameplayControllerUI ui;
  protected SimulationController simController;
  protected BullController bull;
  protected BullStats bullStats;
  protected RiderController rider;
  protected RiderStats riderStats;
  protected GameplaySettings settings;

  /// <summary>
  /// Unscaled time at which the most recent event finished, stamped in EndEventInternal.
  /// </summary>
  protected float lastEvent;
  /// <summary>
  /// Handle to the running event coroutine; null means no event is running, which IsDoingEvent and
  /// StopEvent rely on.
  /// </summary>
  protected Coroutine currentEvent;
  protected float cooldownTime;
  /// <summary>
  /// Event length before the splash time is added in Duration.
  /// </summary>
  protected float durationTime;
  protected bool success;

  public virtual float Duration {
    get { return durationTime + MESSAGE_SPLASH_TIME; }
  }

  public virtual void StartSimulation(
      SimulationController simController,
      BullController bull,
      BullStats bullStats,
      RiderController rider,
      RiderStats riderStats,
      GameplaySettings settings) {
    // The UI is activated before it is fetched, and every field is set before
    // StartSimulationInternals runs, so the subclass setup can use all of them.
    ActivateAndRegisterInput();
    SimpleSingletonBehaviour<IngameUI>.Instance.SetGameplayUI(GetUIType());
    ui = SimpleSingletonBehaviour<IngameUI>.Instance.GetGameplayUI(GetUIType());
    this.simController = simController;
    this.bull = bull;
    this.bullStats = bullStats;
    this.rider = rider;
    this.riderStats = riderStats;
    this.settings = settings;
    StartSimulationInternals();
  }

  public abstract void StartSimulationInternals();

  public virtual void StopSimulation() {
    // Removes the same method-group delegates that StartSimulation registered, then cancels any
    // running event.
    DeactivateAndUnregisterInput();
    StopEvent();
  }

  public bool IsDoingEvent() {
    // Needs StartSimulation to have run first, because ui is assigned there.
    return currentEvent != null || ui.IsBusy();
  }

  /// <summary>
  /// The base version returns true whatever the anger value is; subclasses decide otherwise.
  /// </summary>
  public virtual bool UpdateSimulation(float bullAnger) {
    return true;
  }

  protected virtual void InputTapped() {
  }

  protected virtual void InputJoy(Vector2 newPos) {
  }

  private void ActivateAndRegisterInput() {
    SimpleSingletonBehaviour<IngameUI>.Instance.Input.RegisterCallbacks(InputTapped, InputJoy);
    SimpleSingletonBehaviour<IngameUI>.Instance.Input.SetInputMethod(GetInputMethod());
  }

  private void DeactivateAndUnregisterInput() {
    SimpleSingletonBehaviour<IngameUI>.Instance.Input.UnRegisterCallbacks(InputTapped, InputJoy);
    SimpleSingletonBehaviour<IngameUI>.Instance.Input.SetInputMethod(InputUI.InputMethod.NONE);
  }

  protected abstract IEnumerator GetEventRoutine();

  protected abstract InputUI.InputMethod GetInputMethod();

  protected abstract IngameUI.GameplayUI GetUIType();

  /// <summary>
  /// Stopping first keeps at most one event coroutine alive per simulation.
  /// </summary>
  public void StartEvent() {
    StopEvent();
    currentEvent = simController.StartCoroutine(GetEventRoutine());
  }

  protected void StopEvent() {
    if (currentEvent != null) {
      simController.StopCoroutine(currentEvent);
      currentEvent = null;
    }
  }

  /// <summary>
  /// Ends the timing event and reports back to the simulation.
  /// </summary>
  /// <param name="signatureMove">If set to <c>true</c> is d0ing a signature move.</param>
  /// <param name="success">If set to <c>true</c> the event was successfull.</param>
  /// <param name="score">Score of the timing event. Only needs to be set on signature moves</param>
  protected IEnumerator EndEventInternal(bool signatureMove, bool success, float score) {
    // Signature moves always leave the bull's signature state, and cheers play only on success;
    // ordinary events play sounds only on failure.
    if (signatureMove) {
      bull.SignatureMoveExit();
      if (success) {
        SingletonBehaviour<AudioManager>
            .Instance
            .PlayPiece(AudioManager.Effect.RIDER_CHEER);
        SingletonBehaviour<AudioManager>
            .Instance
            .PlayPiece(AudioManager.Effect.CROWD_CHEER);
        SingletonBehaviour<AudioManager>
            .Instance
            .PlayPiece(AudioManager.UI.SpecialTimingSuccess);
      }
    } else {
      if (!success) {
        SingletonBehaviour<AudioManager>
            .Instance
            .PlayPiece(AudioManager.Effect.CROWD_DISAPPOINTED);
        SingletonBehaviour<AudioManager>
            .Instance
            .PlayPiece(AudioManager.UI.FailBoom);
      }
    }
    ui.DisableHighlight(success);
    // The result is reported only after this wait on ui.IsBusy() completes.
    yield return new WaitForExpression(() => {
      return ui.IsBusy();
    });
    if (success) {
      // Only a successful event passes a score; a failure reports no score.
      simController.EventSucceeded(this, signatureMove, score);
    } else {
      simController.EventFailed(this);
    }
    // Clearing the handle lets IsDoingEvent return false once the UI is also idle.
    currentEvent = null;
    lastEvent = Time.unscaledTime;
  }

  /// <summary>
  /// Starts the timing event.
  /// </summary>
  /// <returns>The timing event.</returns>
  /// <param name="signatureMove">Whether this is a signature move</param>
  /// <param name="message">the message to show in the message splash.</param>
  protected IEnumerator StartEventInternal(bool signatureMove, string message) {
    if (signatureMove) {
      bull.SignatureMoveEnter();
    }
    // A null or empty message skips both the splash and its wait, so the highlight starts at once.
    if (!String.IsNullOrEmpty(message)) {
      SimpleSingletonBehaviour<IngameUI>.Instance.MessageUI.SetMessage(
          message,
          MessageUI.MessageType.MAJOR,
          MessageUI.ExpletiveType.IN,
          MESSAGE_SPLASH_TIME);
      yield return new WaitForRealSeconds(MESSAGE_SPLASH_TIME);
    }
    // The highlight is switched on before the UI starts its timing.
    ui.EnableHighlight();
    ui.UIStart();
  }
}
