/*
 * Shows one EntityData of type T in a panel that slides horizontally. SetData activates the panel
 * and runs TweenPanel, which first waits for any running slide. If the panel already holds data,
 * it slides off screen, then the new data is swapped in, the name and rating are filled, ParseData
 * is called, and the panel slides back to an anchored X of 0. Subclasses override ParseData to
 * fill the stat fields and can use TweenSlider to animate sliders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

/// <summary>
/// Stats panel for a selectable entity.
/// </summary>
public class EntityStatsPanel<T> : MonoBehaviour, IEntityStatsPanel where T : EntityData
{
    public Text nameText;
    public Text stat1;
    public Text stat2;
    public Text stat3;
    public Text stat4;
    public Text stat5;
    public Text stat6;
    public Text rating;

    protected T data;
    bool isSelectable;

    Action nextSelectable;
    Action prevSelectable;

    /// <summary>
    /// Starts at 0 and is set to -1 after each slide; TweenPanel only waits on it while it is
    /// positive.
    /// </summary>
    int activeTween;

    public enum PanelSide { right, left };
    public PanelSide panelOrientation;

    public Easing.Mode easeInMode;
    public Easing.Mode easeOutMode;

    public float easeInTime = .5f;
    public float easeOutTime = .5f;


    /// <summary>
    /// Gets a value indicating whether this <see cref="EntityStatsPanel{T}"/> has data.
    /// </summary>
    /// <value><c>true</c> if has data; otherwise, <c>false</c>.</value>
    public bool HasData
    {
        get
        {
            return data != null;
        }
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="data">Data.</param>
    public void SetData(EntityData data)
    {
        if (!gameObject.activeInHierarchy)
            Debug.Log("GameObject is inactive");
        gameObject.SetActive(true);
        StartCoroutine(TweenPanel(data));
    }

    public void SetInitial ()
    {
        this.gameObject.SetActive(false);
        // Clearing data makes the next SetData skip the slide-out and only slide in.
        this.data = null;
    }

    IEnumerator TweenPanel(EntityData data)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        
        if (activeTween > 0)
            yield return new WaitForTween(activeTween);

        if (this.data != null)
        {
            // The off-screen offset is 0.88 of the screen width, positive for the right side and
            // negative for the left; on a 1000 px wide screen the panel moves from 0 to 880 or
            // -880.
            activeTween = TweenTG.Tween(transform as RectTransform, RectTransformVector2.AnchoredPosition, Axis2.X, 0.0f, ((panelOrientation == PanelSide.right ? 1.0f : -1.0f) * Screen.width * .44f) * 2, easeInTime, easeOutMode);
            yield return new WaitForTween(activeTween);
            activeTween = -1;
        }

        // If the argument is not a T, this.data becomes null, while the name text below still
        // reads from the parameter.
        this.data = data as T;
        nameText.text = data.name.ToUpper();
        rating.text = "3";

        ParseData();

        activeTween = TweenTG.Tween(transform as RectTransform, RectTransformVector2.AnchoredPosition, Axis2.X, ((panelOrientation == PanelSide.right ? 1.0f : -1.0f) * Screen.width * .44f) * 2, 0, easeOutTime, easeInMode);
        yield return new WaitForTween(activeTween);
        activeTween = -1;
    }

    /// <summary>
    /// Refreshes the texts in place without any slide, and does nothing until data has been set.
    /// </summary>
    public void UpdateData ()
    {
        if (data != null)
        {
            nameText.text = data.name.ToUpper();
            ParseData();
        }
    }

    public void SetSelectable(Action nextSelectable, Action prevSelectable)
    {
        isSelectable = true;
        this.nextSelectable = nextSelectable;
        this.prevSelectable = prevSelectable;
    }

    protected virtual void ParseData()
    {

    }

    protected void TweenSlider(Slider slider, float value)
    {
        var startValue = slider.value;
        // Animates over 0.7 s from the slider's value at the moment of the call.
        SingletonBehaviour<TweenTGManager>.Instance.StartTween(.7f, delegate(float f)
        {
            slider.value = EasingUtility.Interpolate(startValue, value, f, Easing.Mode.EaseInOutQuad);
        });
    }
}
