/*
 * Consumable card whose equippedCards counter tracks how many of its owned copies (count from the
 * base entity) are in use; TryEquip only increments while a copy is still free.
 */
using UnityEngine;
using IxroNix;

public class CardConsumable : Card {
	public ConsumableType type;
	public int equippedCards = 0;

	public override string getType { get { return "CardConsumable"; } }


	public void ClearRidersList() {
	}

	public bool TryEquip() {
		if (count > equippedCards) {
			equippedCards++;
			return true;
		}
		else {
			return false;
		}
	}

	public void UnEquip() {
		equippedCards--;
	}



	public bool IsEquippable() {
		return (count > equippedCards);
	}

	public bool IsEquippedOrEquipable() {
		// The >= comparison also holds when every copy is equipped, e.g. count 2 with 2 equipped.
		return count >= equippedCards;
	}

	public override void Populate(JSONObject source) {
		base.Populate (source);

		string typeString = source["Type"].stringValue;
		if (!string.IsNullOrEmpty(typeString))
		{
			this.type = (ConsumableType)(int) System.Enum.Parse(typeof(ConsumableType), typeString);
		}
	}
}
