/*
 * Shows short text messages on one of three labels (major, minor or score). Each message runs as a
 * coroutine that switches the label on, optionally animates it through a tween group built by
 * GetTweenAction, waits, then switches it off. SetMessage stops any coroutine still running on the
 * chosen label, so a new message replaces the old one. It returns the new Coroutine so callers can
 * yield on it. DoCountDown uses that return value to chain its messages one after another. Awake
 * must have filled the routine dictionary before SetMessage is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;
using UnityEngine.Events;

public class MessageUI : MonoBehaviour
{
	[System.Serializable]
	public class MessageComponent
	{
		[SerializeField]
		private Transform transform;
		public Transform Transform { get { return transform; } }
		[SerializeField]
		private Text label;
		public Text Label { get { return label; } }
		[SerializeField]
		private Color labelDefaultColor = Color.white;
	
		[SerializeField]
		private float messageTime = 1;
		public float MessageTime { get { return messageTime; } }

		/// <summary>
		/// A negative time means the component's own MessageTime is used. Scale and label colour
		/// are reset first because earlier tweens may have shrunk the label to zero or faded its
		/// alpha to zero.
		/// </summary>
		public IEnumerator DoMessage(string message, Action<TweenTGGroup, float, MessageComponent> action, float time = -1)
		{
			if (time < 0)
				time = MessageTime;
			
			transform.gameObject.SetActive (true);
			transform.localScale = Vector3.one;
			label.text = message;
			label.color = labelDefaultColor;

			// With an animation, the wait ends when the tween group finishes rather than after a
			// fixed delay; without one, it waits the plain time.
			if (action != null) {
				TweenTGGroup group = new TweenTGGroup ();
				action.Invoke (group, time, this);
				yield return new WaitForTweenGroup (group);
			} else {
				yield return new WaitForRealSeconds (time);
			}

			transform.gameObject.SetActive (false);
		}
	}

	public enum ExpletiveType
	{
		STATIC,
		IN,
		OUT,
		IN_FADEOUT
	}

	public enum MessageType
	{
		MINOR,
		MAJOR, 
		SCORE
	}

	[SerializeField]
	private MessageComponent majorLabel;
	[SerializeField]
	private MessageComponent minorLabel;
	[SerializeField]
	private MessageComponent scoreLabel;

	/// <summary>
	/// Holds, for each of the three components, the coroutine last started on it, or null if none
	/// has been started.
	/// </summary>
	private Dictionary<MessageComponent, Coroutine> activeRoutines;

	private void Awake()
	{
		activeRoutines = new Dictionary<MessageComponent, Coroutine> (3);
		activeRoutines.Add (majorLabel, null);
		activeRoutines.Add (minorLabel, null);
		activeRoutines.Add (scoreLabel, null);
	}

	public Coroutine SetMessage(string message, MessageType type, ExpletiveType expletiveness, float time = -1)
	{
		MessageComponent messageComponent = null;
		switch (type) {
			case MessageType.SCORE:
				messageComponent = scoreLabel;
				break;
			case MessageType.MINOR:
				messageComponent = minorLabel;
				break;
			// MAJOR, and any other value, uses the major label.
			default:
				messageComponent = majorLabel;
				break;
		}

		// Stopping the old coroutine keeps two routines from driving the same label. The stopped
		// one never reaches its SetActive(false), but the new routine reactivates the label
		// anyway.
		if (activeRoutines [messageComponent] != null)
			StopCoroutine (activeRoutines [messageComponent]);

		activeRoutines [messageComponent] = StartCoroutine(messageComponent.DoMessage (message, GetTweenAction(expletiveness), time));
		return activeRoutines [messageComponent];
	}

	Action<TweenTGGroup, float, MessageComponent> GetTweenAction(ExpletiveType type)
	{
		switch (type) {
		case ExpletiveType.STATIC:
			return null;
		case ExpletiveType.IN:
			// IN grows the label from 0.75 to full scale over the first quarter of the time, then
			// its completion callback adds a shrink to zero for the remaining three quarters; with
			// time 1 that is 0.25 up and 0.75 down.
			float dissapearRatio = 0.25f;
			return (group, time, messageComponent) => {

				group.Add(TweenTG.Tween(messageComponent.Transform, TransformVector3.Scale, Vector3.one * 0.75f, Vector3.one, -(time * dissapearRatio), Easing.Mode.OutInQuart, () => {
					group.Add (TweenTG.TweenTo (messageComponent.Transform, TransformVector3.Scale, Vector3.zero, -(time - time * dissapearRatio), Easing.Mode.EaseInQuart, null));
				}));
			};
		// Same timing as IN, but the second phase fades the label's alpha to zero instead of
		// shrinking it.
		case ExpletiveType.IN_FADEOUT:
			float dissapearRatioFadeout = 0.25f;
			return (group, time, messageComponent) => {
				
				group.Add(TweenTG.Tween(messageComponent.Transform, TransformVector3.Scale, Vector3.one * 0.75f, Vector3.one, -(time * dissapearRatioFadeout), Easing.Mode.OutInQuart, () => {
					group.Add (TweenTG.TweenTo (messageComponent.Label, Channel.alpha, 0, -(time - time * dissapearRatioFadeout), Easing.Mode.EaseInQuart, null));
				}));
			};
		// OUT runs both tweens at once for the whole time: scale 1 to 2.1 while alpha falls
		// linearly from 1 to 0.
		case ExpletiveType.OUT:
			return (group, time, messageComponent) => {
				group.Add(TweenTG.Tween (messageComponent.Transform, TransformVector3.Scale, Vector3.one, Vector3.one * 2.1f, -time, Easing.Mode.OutInQuart, null));
				group.Add(TweenTG.Tween (messageComponent.Label, Channel.alpha, 1, 0, -time, Easing.Mode.Linear, null));
			};
		}

		// Values not handled above get no animation, the same as STATIC.
		return null;
	}

	public void Countdown()
	{
		StartCoroutine (DoCountDown ());
	}

	public IEnumerator DoCountDown()
	{
		yield return new WaitForRealSeconds (1);
		AudioManager.Instance.PlayPiece (AudioManager.VO.GetReadyCountdown);
		// Yielding the returned Coroutine makes each message finish before the next starts, so the
		// sequence takes about four one-second steps plus half a second for GO.
		yield return SetMessage ("GET READY...", MessageType.MAJOR, ExpletiveType.IN, time: 1f);

		yield return SetMessage ("3", MessageType.MAJOR, ExpletiveType.IN, time: 1f);
		yield return SetMessage ("2", MessageType.MAJOR, ExpletiveType.IN, time: 1f);
		yield return SetMessage ("1", MessageType.MAJOR, ExpletiveType.IN, time: 1f);
		yield return SetMessage ("GO!", MessageType.MAJOR, ExpletiveType.OUT, time: 0.5f);

		// Reached only after the last message has finished.
		TournamentManager.Instance.ActiveSession.CompletedCountdown();
	}
}
