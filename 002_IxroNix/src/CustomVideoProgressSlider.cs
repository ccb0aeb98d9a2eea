using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

// UI video slider component that can be used to drag through a video playback
// and only subscribe to dragging, not value changes while dragging (SetValueWithoutCallbacks)
public class CustomVideoProgressSlider : Slider, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Needs a concrete subclass so the generic event can be serialized and shown in the inspector.
    /// </summary>
    [Serializable]
    public class DragEndEvent : UnityEvent<float>
    {
        // dummy
    }

    // whether the slider is being dragged
    private bool isInDrag;

    public bool IsInDrag { get { return isInDrag; } }

    // event that is called when the user stops interacting with the slider
    [SerializeField]
    private DragEndEvent onDragEndEvent = new DragEndEvent();

    public DragEndEvent OnDragEndEvent { get { return onDragEndEvent; } }

    // update value without calling any of the callbacks
    public void SetValueWithoutCallbacks(float newValue)
    {
        // The false argument skips onValueChanged, so playback updates don't read as user seeks.
        Set(newValue, false);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isInDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isInDrag = false;
        // The final value is sent once on release rather than at every drag step.
        onDragEndEvent.Invoke(value);
    }
}
