using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;
using System.Collections;

/// <summary>
/// On-screen stick whose value is a 2D vector clamped to length 1. The handle's anchor follows the
/// value inside the handle's parent rect.
/// </summary>
public class Joystick :
            Selectable,
            IDragHandler,
            IInitializePotentialDragHandler,
            ICanvasElement
{
    [SerializeField]
    private RectTransform m_HandleRect;

    private Vector2 m_Offset = Vector2.zero;

    private RectTransform m_HandleContainerRect;

    [SerializeField]
    private Vector2 m_normalizedValue;
    private Vector2 m_normalizedValueCached;

    [SerializeField]
    private bool autoCenter = false;
    [SerializeField]
    private float autoCenterTime = 0.3f;
    private Vector2 autoCenterVelocity;
    private Coroutine autoCenterRoutine;

    [Serializable]
    public class JoystickEvent : UnityEvent<Vector2> { }

    [SerializeField]
    private JoystickEvent m_OnValueChanged = new JoystickEvent();

    public Vector2 normalizedValue
    {
        get { return this.m_normalizedValue; }
        set { this.Set(value); }
    }

    /// <summary>
    /// Event containing the joystick value that is invoked when the value changes.
    /// </summary>
    public JoystickEvent onValueChanged
    {
        get { return this.m_OnValueChanged; }
        set { this.m_OnValueChanged = value; }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.UpdateCachedReferences();
        // Set without a callback so enabling does not fire onValueChanged with a stale serialized
        // value.
        this.Set(this.m_normalizedValue, false);
        // Update rects since they need to be initialized correctly.
        this.UpdateVisuals();
        // Every enable then recentres the stick. This does invoke onValueChanged unless the value
        // is already zero.
        this.normalizedValue = Vector3.zero;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    //makes sure that the values are referencing their respective gameObject's values
    private void UpdateCachedReferences()
    {
        if(this.m_HandleRect)
        {
            // The handle's parent is the area that drags are measured against. Without a handle
            // there is no container, and drags are ignored.
            this.m_HandleContainerRect = this.m_HandleRect.parent.GetComponent<RectTransform>();
        }
        else
        {
            this.m_HandleContainerRect = null;
        }
    }

    //checks if we may drag the joystick
    private bool MayDrag(PointerEventData eventData)
    {
        // Only left-button or touch presses on an active, interactable stick move it.
        return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
    }

    //this is called by the event system if this joystick is being dragged potentially
    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // Dragging starts on the first pixel, so small thumb movements register immediately.
        eventData.useDragThreshold = false;
    }

    //this is called by the event system if this joystick is being dragged actively
    public void OnDrag(PointerEventData eventData)
    {
        if(!MayDrag(eventData))
            return;

        UpdateDrag(eventData, eventData.pressEventCamera);
    }

    //this is called by the event system if this joystick is clicked without dragging
    public override void OnPointerDown(PointerEventData eventData)
    {
        if(!MayDrag(eventData))
            return;

        base.OnPointerDown(eventData);

        m_Offset = Vector2.zero;
        // Pressing on the handle stores the grab point, so the stick does not jump to centre the
        // handle under the finger. Pressing elsewhere snaps the value to the press point.
        if(this.m_HandleContainerRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.position, eventData.enterEventCamera))
        {
            Vector2 localPoint;
            if(RectTransformUtility.ScreenPointToLocalPointInRectangle(this.m_HandleRect, eventData.position, eventData.pressEventCamera, out localPoint))
                m_Offset = localPoint;
        }
        else
        {
            //update joystick position to be the position of the click. kind of useful in some games.
            UpdateDrag(eventData, eventData.pressEventCamera);
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        if(autoCenter)
        {
            // Only runs on release. A new drag cancels the return to centre through UpdateDrag.
            AutoCenter();
        }
    }


    #region AUTOCENTER

    private void AutoCenter()
    {
        // Any running recentre is stopped first so two coroutines never damp the value at once.
        StopAutoCenter();
        autoCenterRoutine = StartCoroutine(DoAutoCenter());
    }

    private void StopAutoCenter()
    {
        if(autoCenterRoutine != null)
            StopCoroutine(autoCenterRoutine);
    }

    private IEnumerator DoAutoCenter()
    {
        float endTime = Time.time + autoCenterTime;

        // Runs for at least autoCenterTime and keeps going while the damping velocity is still
        // large (squared speed above 0.1).
        while(autoCenterVelocity.sqrMagnitude > 0.1f || endTime > Time.time)
        {
            normalizedValue = Vector2.SmoothDamp(normalizedValue, Vector2.zero, ref autoCenterVelocity, autoCenterTime);
            yield return null;
        }

        autoCenterRoutine = null;

    }

    #endregion

    //updates the normalized position of the joystick
    private void UpdateDrag(PointerEventData eventData, Camera cam)
    {
        RectTransform clickRect = m_HandleContainerRect;
        if(clickRect == null)
            return;

        StopAutoCenter();

        Vector2 localPoint;
        if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, eventData.position, cam, out localPoint))
            return;

        // Subtracting the grab offset keeps the handle's relative position under the finger.
        Vector2 mouseDelta = localPoint - m_Offset;

        //make the delta normalized
        mouseDelta.x /= (clickRect.rect.size.x * 0.5f);
        // Half the container size maps the edges to ±1. For example, a 200-wide rect with the
        // pointer 50 right of the pivot gives x = 0.5. Set then clamps the vector's length to 1.
        mouseDelta.y /= (clickRect.rect.size.y * 0.5f);

        normalizedValue = mouseDelta;
    }

    //update the visuals of the joystick
    private void UpdateVisuals()
    {
        if(m_HandleContainerRect != null)
        {
            Vector2 anchorPos = normalizedValue;

            // Maps -1..1 to anchor 0..1, so a value of 0 puts the handle at the centre of its
            // container.
            anchorPos.x = MathTG.Remap(anchorPos.x, -1.0f, 1.0f, 0.0f, 1.0f);
            anchorPos.y = MathTG.Remap(anchorPos.y, -1.0f, 1.0f, 0.0f, 1.0f);

            m_HandleRect.anchorMin = anchorPos;
            m_HandleRect.anchorMax = anchorPos;
        }
    }

    //overloads for set
    private void Set(Vector2 input)
    {
        Set(input, true);
    }

    //the normalized value is clamped and then set.
    //it calls the callback
    //if it doesnt match the cached value
    private void Set(Vector2 input, bool sendCallback)
    {
        // clamp and check if nothing to change
        m_normalizedValueCached = Vector2.ClampMagnitude(input, 1.0f);
        // Setting an unchanged value is a no-op, so no callback and no visual update happen.
        if(m_normalizedValue == m_normalizedValueCached)
        {
            return;
        }

        m_normalizedValue = m_normalizedValueCached;

        UpdateVisuals();
        if(sendCallback)
        {
            // Send the callback
            onValueChanged.Invoke(m_normalizedValue);
        }

    }

    /// <summary>
    /// These ICanvasElement members are intentionally empty.
    /// </summary>
    public void Rebuild(CanvasUpdate executing)
    { }

    public void LayoutComplete()
    { }

    public void GraphicUpdateComplete()
    { }
}
