/*
 * Reveals the tutorial success panel, waits for its show effect, then fades in the buttons. Only
 * after that fade completes does the continue button work, ending the active tournament session
 * once.
 */
using System.Collections;
using UnityEngine;

public class TutorialResultsPanel : MonoBehaviour
{
	public UIResultPanelShowEffect successPanel;
	public UICanvasGroupAlphaFader buttonsPanelFader;

    private bool continueEnabled = false;

    public void ShowResults()
	{
        buttonsPanelFader.Group.alpha = 0f;        
        // The show effect's completion triggers a fade-in too, in addition to the one the
        // coroutine starts.
        successPanel.OnShowDone.AddListener(() => buttonsPanelFader.FadeIn(true));        
        successPanel.gameObject.SetActive(true);

        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Effect.CROWD_CHEER_LONG);

        StartCoroutine(ShowButtons(0f));
	}

	private IEnumerator ShowButtons(float extraDelay)
	{
		UIResultPanelShowEffect showEffect = successPanel.GetComponent<UIResultPanelShowEffect>();
		// wait for result panel show effect to be done
		if (showEffect != null)
		{
            // wait for result panels to show
            yield return new WaitForRealSeconds(showEffect.TotalFadeTime + extraDelay);
		}

        // show buttons
        buttonsPanelFader.gameObject.SetActive(true);
        buttonsPanelFader.Group.alpha = 0f;
        buttonsPanelFader.FadeIn(true);
        // Waits frame by frame until the fade ends, so continue cannot fire on buttons that are
        // still fading in.
        while (buttonsPanelFader.IsFading)
        {
            yield return null;
        }

        continueEnabled = true;
    }

    public void OnContinueButton()
	{
        if (continueEnabled)
        {
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.AffirmSuccess);
            SingletonBehaviour<TournamentManager>.Instance.ActiveSession.OnSessionDone();
            // Clearing the flag makes further presses do nothing until ShowButtons enables it
            // again.
            continueEnabled = false;
        }

    }
}
