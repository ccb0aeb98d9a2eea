/*
 * Drives the welcome screen. On Awake the ride button pops from zero to 1.1 scale, then settles
 * back to 1. Start plays the home music. Pressing ride plays a click sound and switches the game
 * state to bull selection.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class WelcomeScreenPanel : MonoBehaviour
{
	public Button rideButton;

	private void Awake()
	{
		TweenTG.Tween (rideButton.transform, TransformVector3.Scale, Vector3.zero, Vector3.one * 1.1f, 0.3f, Easing.Mode.OutBounce, () => {
			TweenTG.Tween(rideButton.transform, TransformVector3.Scale, Vector3.one * 1.1f, Vector3.one, 0.3f, Easing.Mode.InOutCubic, null);
		});
	}

	private void Start ()
	{
		AudioManager.Instance.PlayPiece (AudioManager.Music.BG_Home, true);
	}

	private void OnDestroy ()
	{
	}

	public void OnRideButton()
	{
        AudioManager.Instance.PlayPiece (AudioManager.UI.GenericButton);
        GameControl.Instance.SwitchGameState(GameState.BullSelect);
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive (active);
	}
}
