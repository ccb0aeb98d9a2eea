/*
 * Shows a row of power-up buttons, each bound by SetPowerup to a consumable card and a callback.
 * Clicking a button disables it and marks its slot as used. The cooldown steps and ExecuteOnUnused
 * skip used slots, so spent buttons stay disabled through a cooldown. Icons are chosen by matching
 * position in the parallel types and icons lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class PowerupUI : BasePanelUI
{
	[System.Serializable]
	private struct IconButton
	{
		public Button button;
		public Image icon;
		public Image overlay;
	}

	[SerializeField]
	private IconButton[] buttons;
	[SerializeField]
	private List<ConsumableType> types;
	[SerializeField]
	private List<Sprite> icons;

	[SerializeField]
	private TutorialHintUI tutorialHint;
	/// <summary>
	/// Parallel to buttons. A slot is set true when clicked and false again when SetPowerup rebinds
	/// it.
	/// </summary>
	private bool[] usedButtons;

	private void Awake()
	{
		usedButtons = new bool[buttons.Length];
		for (int i = 0; i < usedButtons.Length; i++)
			usedButtons [i] = false;
	}

	public void Disable()
	{
		for (int i = 0; i < buttons.Length; i++)
			buttons [i].button.gameObject.SetActive (false);
	}

	public void SetInteractable(bool state)
	{
		// Applies to every slot, used or not, and resets each overlay to full.
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].button.interactable = state;
			buttons [i].overlay.fillAmount = 1;
		}

		if (state && tutorialHint != null)
			tutorialHint.SetActive (true);
	}

	public void SetCooldown(float time)
	{
		StartCoroutine (DoCooldown (time));
	}

	private IEnumerator DoCooldown(float time)
	{
		ExecuteOnUnused (i => {
			buttons [i].button.interactable = false;
			buttons [i].overlay.fillAmount = 1;
		});
		
		// Each tick sets an unused slot's overlay fill to 1 - t, so t of 0.25 gives a fill of
		// 0.75, draining the overlay as the cooldown runs.
		yield return new WaitForTween (TweenTGManager.Instance.StartTween (-time, t => {
			for (int i = 0; i < buttons.Length; i++)
			{
				if (usedButtons[i])
					continue;

				buttons [i].overlay.fillAmount = 1 - t;
			}
		}));

		ExecuteOnUnused (i => {
			buttons [i].button.interactable = true;
		});
	}

	private void ExecuteOnUnused(System.Action<int> action)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			if (usedButtons[i])
				continue;

			action.Invoke (i);
		}
	}

	public void SetPowerup(int index, CardConsumable card, System.Action<CardConsumable> callBack)
	{
		// Out-of-range indices are ignored without any message.
		if (index < 0 || index > buttons.Length - 1)
			return;
		
		usedButtons[index] = false;
		buttons [index].button.gameObject.SetActive (true);

		buttons [index].icon.sprite = GetSprite (card.type);
		buttons[index].button.interactable = true;

		// Clearing the old listeners keeps a rebound slot from firing earlier cards' callbacks as
		// well.
		buttons [index].button.onClick.RemoveAllListeners ();
		buttons [index].button.onClick.AddListener (() => {
			Clicked (index);
			callBack.Invoke (card);
		});
	}

	private void Clicked(int index)
	{
		buttons[index].button.interactable = false;
		buttons [index].overlay.fillAmount = 1;
		if (tutorialHint != null) {
			tutorialHint.CompletedTutorial ();
			tutorialHint.SetActive (false);
		}

		usedButtons [index] = true;
	}

	/// <summary>
	/// Returns null when the type is not listed. Otherwise icons must have an entry at the same
	/// index as the type.
	/// </summary>
	private Sprite GetSprite(ConsumableType type)
	{
		int foundIndex = types.FindIndex(t => type == t);

		if (foundIndex < 0)
			return null;

		return icons [foundIndex];
	}
}
