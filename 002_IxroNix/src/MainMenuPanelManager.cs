/*
 * Shows one main-menu panel per game state: the home panel for MainMenu, selection for BullSelect
 * and welcome for None. Any other state hides all three, and each state change event updates them.
 */
using UnityEngine;

public class MainMenuPanelManager : MonoBehaviour
{
    public HomePanel                            homePanel;
    public SelectionPanel                       selectionPanel;
    public WelcomeScreenPanel                   welcomeScreenPanel;

    public void Start()
    {
        SingletonBehaviour<GameControl>.Instance.OnChangedState += OnChangedState;
    }

    private void OnDestroy()
    {
        SingletonBehaviour<GameControl>.Instance.OnChangedState -= OnChangedState;
    }

    private void OnChangedState(GameState newState)
    {
        homePanel.SetActive(newState == GameState.MainMenu);
        selectionPanel.SetActive(newState == GameState.BullSelect);
        welcomeScreenPanel.SetActive(newState == GameState.None);
    }
}
