/*
 * Keeps a loading screen object active only while GameControl reports the Loading state,
 * rechecking on each state change event.
 */
using UnityEngine;

public class MainLoadingScreen : MonoBehaviour
{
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
        this.gameObject.SetActive((newState == GameState.Loading));
    }
}
