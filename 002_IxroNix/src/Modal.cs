/*
 * Ties a modal window to the game state: opening switches to the Modal state, and closing returns
 * to the previous state only while Modal is still the current state.
 */
using UnityEngine;
using IxroNix;

public class Modal : UIGenericModal
{
    protected override void CloseWindow(bool outcome)
    {
        if (SingletonBehaviour<GameControl>.InstanceExists() && GameControl.CurrentState == GameState.Modal)
        {
            SingletonBehaviour<GameControl>.Instance.GoBackToPreviousState();
        }

        base.CloseWindow(outcome);
    }

    protected override void OpenWindow()
    {
        base.OpenWindow();

        if(SingletonBehaviour<GameControl>.InstanceExists())
        {
            SingletonBehaviour<GameControl>.Instance.SwitchGameState(GameState.Modal);
        }
    }
}
