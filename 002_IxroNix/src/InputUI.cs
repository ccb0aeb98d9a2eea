/*
 * Drives the gameplay input controls: a joystick or a tap button, plus powerup slots. Setup
 * prepares and hides the joystick highlight elements. It returns an action that zeroes the
 * joystick and hides both controls, and the caller decides when to run it. SetInputMethod shows
 * the joystick, the tap button, or neither for NONE. Callers add and remove input listeners
 * through matching Register and UnRegister calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// GAMEPLAY UI
/// Manages the input UI during gameplay.
/// </summary>
public class InputUI : MonoBehaviour, ISetupable
{
    public enum InputMethod { NONE, JOYSTICK, TAP }

    [SerializeField, Header("Joystick")]
    Joystick inputJoystick;
    [SerializeField]
    ImageElementUI joyHighlight;
    [SerializeField]
    ImageElementUI joyHighlightFlash;
    [SerializeField]
    ImageElementUI joyHighlightArrow;
    [SerializeField]
    CanvasGroupElementUI joyArrowContainer;

    [SerializeField, Header("Tapping")]
    TapButtonUI inputButton;

    [SerializeField, Header("Powerups")]
    PowerupUI powerupUI;

    #region PROPERTIES
    public ImageElementUI JoyHighlight { get { return joyHighlight; } }
    public ImageElementUI JoyHighlightFlash { get { return joyHighlightFlash; } }
    public ImageElementUI JoyHighlightArrow { get { return joyHighlightArrow; } }
    public CanvasGroupElementUI JoyArrowContainer { get { return joyArrowContainer; } }
    public PowerupUI PowerupUI { get { return powerupUI; } }

    #endregion

    /// <summary>
    /// Zeroing goes through Joystick's normalizedValue setter, which clamps the value and invokes
    /// onValueChanged if it differs from the current one.
    /// </summary>
    void SetInitialState()
    {
        inputJoystick.normalizedValue = Vector2.zero;
        inputJoystick.gameObject.SetActive(false);
        inputButton.gameObject.SetActive(false);
    }

    #region ISETUPABLE Implementation

    /// <summary>
    /// Returns SetInitialState as an action instead of running it here, so the caller controls when
    /// the reset happens.
    /// </summary>
    public System.Action Setup()
    {
        joyHighlight.Setup();
        joyHighlightFlash.Setup();
        joyHighlightArrow.Setup();
        joyArrowContainer.Setup();

        joyHighlight.GameObject.SetActive(false);
        joyHighlightFlash.GameObject.SetActive(false);
        joyArrowContainer.GameObject.SetActive(false);

        return () => SetInitialState();
    }

    #endregion

    #region INPUT HANDLING
    public void SetInputMethod(InputMethod im)
    {
        inputJoystick.gameObject.SetActive(im == InputMethod.JOYSTICK);
        inputButton.gameObject.SetActive(im == InputMethod.TAP);
    }

    /// <summary>
    /// Null arguments are skipped, so either kind of listener can be registered alone. Removal
    /// needs the same delegate instances that were registered.
    /// </summary>
    public void RegisterCallbacks(UnityAction tapped, UnityAction<Vector2> joyInput)
    {
        if(joyInput != null)
            inputJoystick.onValueChanged.AddListener(joyInput);
        if(tapped != null)
            inputButton.OnTap.AddListener(tapped);
    }

    public void UnRegisterCallbacks(UnityAction tapped, UnityAction<Vector2> joyInput)
    {
        if(joyInput != null)
            inputJoystick.onValueChanged.RemoveListener(joyInput);
        if(tapped != null)
            inputButton.OnTap.RemoveListener(tapped);
    }
    #endregion

    #region POWERUP HANDLING
    /// <summary>
    /// A null list returns before Disable, leaving the current powerups as they are. Otherwise
    /// every slot is disabled, then each non-null card fills the slot with the same index as its
    /// list position; null entries leave their slot empty.
    /// </summary>
    public void SetPowerups(List<CardConsumable> equippedCards, System.Action<CardConsumable> callBack)
    {
        if(equippedCards == null)
            return;

        PowerupUI.Disable();
        for(int i = 0; i < equippedCards.Count; ++i)
        {
            if(equippedCards[i] != null)
                PowerupUI.SetPowerup(i, equippedCards[i], callBack);
        }
    }

    /// <summary>
    /// Builds a level-3 SPUR card in code and places it in slot 0, after disabling every other
    /// slot.
    /// </summary>
    public void SetTutorialPowerup(System.Action<CardConsumable> callBack)
    {
        PowerupUI.Disable();
        CardConsumable card = new CardConsumable();
        card.name = "SPUR";
        card.type = ConsumableType.SPUR;
        card.level = 3;
        PowerupUI.SetPowerup(0, card, callBack);
    }
    #endregion
}
