/*
 * Shows the end-of-ride results. The caller first records the outcome with OnRideSuccess or
 * OnRiderFellOff, then calls ShowResults; Reset hides both result panels again. On a success, a
 * coroutine counts the rider, bull and total score clocks up in turn, each with a looping crank
 * sound and a pop at the end. On a fall-off, it shows the fall-off panel and plays the game-over
 * sound. In both cases the buttons fade in, and Retry or Quit then acts on the tournament
 * manager's active session.
 */
using IxroNix;
using UnityEngine;
using System.Collections;

public class ArcadeResultsPanel : MonoBehaviour
{
    public UIResultPanelShowEffect fallOffPanel;
    public UIResultPanelShowEffect successPanel;

    public UICanvasGroupAlphaFader buttonsPanelFader;
    public ClockUI riderScoreClock;
    public ClockUI bullScoreClock;
    public ClockUI totalScoreClock;

    /// <summary>
    /// The number of seconds each clock takes to count up. The per-frame step is score /
    /// scoreTickTime * unscaled delta time, so the duration does not depend on the score's size or
    /// the time scale. For example, a score of 500 with a tick time of 1 and 0.02 s frames rises by
    /// 10 per frame, taking about 50 frames.
    /// </summary>
    public float scoreTickTime = 1f;

    private float riderScore;
    private float bullScore;
    private bool rideSuccess;

    /// <summary>
    /// Holds one stoppable crank sound per count-up stage: index 0 is the rider clock, 1 the bull
    /// clock and 2 the total.
    /// </summary>
    private GenericAudioManager<AudioManager>.IPlayingAudio[] SoundEffects;

    #region OUTSIDE CALLS

    /// <summary>
    /// Reads the outcome stored by OnRideSuccess or OnRiderFellOff, so one of those must be called
    /// first. Both branches add a listener that fades the buttons in once the shown panel's effect
    /// finishes.
    /// </summary>
    public void ShowResults()
    {
        buttonsPanelFader.Group.alpha = 0f;

        if(rideSuccess)
        {            
            gameObject.SetActive(true);
            successPanel.OnShowDone.AddListener(() => buttonsPanelFader.FadeIn(true));
            successPanel.gameObject.SetActive(true);
            StartCoroutine(PresentScoreProcess(riderScore, bullScore));
        }
        else
        {
            fallOffPanel.OnShowDone.AddListener(() => buttonsPanelFader.FadeIn(true));
            fallOffPanel.gameObject.SetActive(true);
            SingletonBehaviour<AudioManager>.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.GameOver, false);
            StartCoroutine(ShowButtons(0f));
        }
    }

    public void Reset()
    {
        fallOffPanel.gameObject.SetActive(false);
        successPanel.gameObject.SetActive(false);
        buttonsPanelFader.Group.alpha = 0f;
    }

    /// <summary>
    /// Stores both scores for PresentScoreProcess and marks the ride as successful, so ShowResults
    /// takes the success branch.
    /// </summary>
    public void OnRideSuccess(float riderScore, float bullScore)
    {
        this.riderScore = riderScore;
        this.bullScore = bullScore;
        rideSuccess = true;

    }

    /// <summary>
    /// Sets the rider score to 0 and marks the ride as failed, so ShowResults takes the fall-off
    /// branch.
    /// </summary>
    public void OnRiderFellOff(float time, float bullScore)
    {
        riderScore = 0f;
        this.bullScore = bullScore;
        rideSuccess = false;
    }

    #endregion

    #region RESULTS ANIMATIONS
    /// <summary>
    /// Waits for successPanel's total fade time plus extraDelay in real seconds, which timeScale
    /// does not affect. If that panel has no show effect, there is no wait. It then activates the
    /// buttons and fades them in from zero.
    /// </summary>
    private IEnumerator ShowButtons(float extraDelay)
    {
        UIResultPanelShowEffect showEffect = successPanel.GetComponent<UIResultPanelShowEffect>();
        if(showEffect != null)
            yield return new WaitForRealSeconds(showEffect.TotalFadeTime + extraDelay);

        buttonsPanelFader.gameObject.SetActive(true);

        buttonsPanelFader.Group.alpha = 0f;
        buttonsPanelFader.FadeIn(true);
    }

    /// <summary>
    /// Hides the buttons, then waits for ShowButtons to finish before counting starts. Each stage
    /// sets its clock every frame while the running value is below the target, then snaps to the
    /// exact value with transitions off and pops. There is a 0.2 s real-time pause between stages.
    /// A target of 0 skips the loop and sets the clock straight to 0.
    /// </summary>
    private IEnumerator PresentScoreProcess(float riderscore, float bullscore)
    {
        buttonsPanelFader.gameObject.SetActive(false);

        SoundEffects = new GenericAudioManager<AudioManager>.IPlayingAudio[3];

        yield return StartCoroutine(ShowButtons(0.5f));
        float visibleRiderScore = 0f;
        SoundEffects[0] = SingletonBehaviour<AudioManager>.Instance.PlayStoppable<AudioManager.UI>(AudioManager.UI.HiScoreCrankArcade, false);
        while(visibleRiderScore < riderscore)
        {
            riderScoreClock.SetValue(visibleRiderScore, false);
            yield return null;
            visibleRiderScore += riderScore / scoreTickTime * Time.unscaledDeltaTime;
        }
        riderScoreClock.UseTransitions = false;
        riderScoreClock.SetValue(riderscore, false);
        UIScalePopEffect popEffect = riderScoreClock.GetComponent<UIScalePopEffect>();
        if(popEffect != null)
        {
            popEffect.Do();
            SingletonBehaviour<AudioManager>.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.HiScoreResult, false);
        }
        yield return new WaitForRealSeconds(0.2f);
        SoundEffects[0].Stop();
        visibleRiderScore = 0f;
        SoundEffects[1] = SingletonBehaviour<AudioManager>.Instance.PlayStoppable<AudioManager.UI>(AudioManager.UI.HiScoreCrankArcade, false);
        while(visibleRiderScore < bullscore)
        {
            bullScoreClock.SetValue(visibleRiderScore, false);
            yield return null;
            visibleRiderScore += bullScore / scoreTickTime * Time.unscaledDeltaTime;
        }
        bullScoreClock.UseTransitions = false;
        bullScoreClock.SetValue(bullscore, false);
        popEffect = bullScoreClock.GetComponent<UIScalePopEffect>();
        if(popEffect != null)
        {
            popEffect.Do();
            SingletonBehaviour<AudioManager>.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.HiScoreResult, false);
        }
        yield return new WaitForRealSeconds(0.2f);
        SoundEffects[1].Stop();
        // The total is counted up over the same scoreTickTime as the other two clocks, whatever
        // its size.
        float totalScore = riderscore + bullscore;
        visibleRiderScore = 0f;
        SoundEffects[2] = SingletonBehaviour<AudioManager>.Instance.PlayStoppable<AudioManager.UI>(AudioManager.UI.HiScoreCrankArcade, false);
        while(visibleRiderScore < totalScore)
        {
            totalScoreClock.SetValue(visibleRiderScore, false);
            yield return null;
            visibleRiderScore += totalScore / scoreTickTime * Time.unscaledDeltaTime;
        }
        totalScoreClock.UseTransitions = false;
        totalScoreClock.SetValue(totalScore, false);
        popEffect = totalScoreClock.GetComponent<UIScalePopEffect>();
        if(popEffect != null)
        {
            popEffect.Do();
            SingletonBehaviour<AudioManager>.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.HiScoreResult, false);
        }
        SoundEffects[2].Stop();
    }

    /// <summary>
    /// Fades the loading screen in, restarts the session in the fade's completion callback, then
    /// fades the loading screen back out.
    /// </summary>
    public void OnRetryButton()
    {
        SingletonBehaviour<AudioManager>.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.GenericButton, false);

        SingletonBehaviour<LoadingScreenUI>.Instance.ShowLoading(
                        true,
                        () =>
                        {
                            SingletonBehaviour<TournamentManager>.Instance.ActiveSession.RestartSession();
                            SingletonBehaviour<LoadingScreenUI>.Instance.ShowLoading(false);
                        }
                    );
    }

    public void OnQuitButton()
    {
        SingletonBehaviour<AudioManager>.Instance.PlayPiece<AudioManager.UI>(AudioManager.UI.GenericButton, false);

        SingletonBehaviour<TournamentManager>.Instance.ActiveSession.OnSessionDone();
    }

    #endregion
}
