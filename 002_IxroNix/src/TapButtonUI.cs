/*
 * A Selectable that fires its serialized onTap event on pointer down rather than on click, and
 * ignores presses while it is inactive or not interactable.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Serialization;
using IxroNix;

#pragma warning disable 0108
public class TapButtonUI : Selectable, IPointerDownHandler, IEventSystemHandler {

	[Serializable]
	public class TapEvent : UnityEvent { }

	[SerializeField] TapEvent onTap;

	public TapEvent OnTap {
		get {
			return onTap;
		}
	}

	public override void OnPointerDown(PointerEventData eventData) {
		base.OnPointerDown(eventData);
		if (IsActive() == false || IsInteractable() == false)
			return;
		
		onTap.Invoke();
	}
}
