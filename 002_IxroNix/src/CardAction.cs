/*
 * Tracks which riders have this action card equipped, capping distinct riders at the inherited
 * count, and fills the card's action type, static flag and stat modifier from JSON after the base
 * card data.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardAction : Card {
    #region Serialized data
    public ActionType type;
    public bool nonStatic;
    
    /// <summary>
    /// Only for init and computational purposes, not a calculated player's score!
    /// </summary>
    public int primaryStatModifier;
    #endregion

    #region Member variables
    public int equippedCards;
    private List<string> ridersWithItemEquipped;
    #endregion

    public override string getType {
        get {
            return "CardAction";
        }
    }

    public bool TryEquip(string riderPlayfabID) {
        if (this.ridersWithItemEquipped == null) {
            this.ridersWithItemEquipped = new List<string>();
        }

        // A rider already listed passes even at the cap; e.g. count 2 with A and B equipped: C
        // returns false, A returns true without raising equippedCards.
        if (this.ridersWithItemEquipped.Count < this.count || this.ridersWithItemEquipped.Contains(riderPlayfabID)) {
            for(int i = 0; i < this.ridersWithItemEquipped.Count; ++i) {
                if (this.ridersWithItemEquipped[i] == riderPlayfabID) {
                    return true;
                }
            }

            this.ridersWithItemEquipped.Add(riderPlayfabID);
            this.equippedCards++;
            return true;
        }

        return false;
    }

    public void UnEquip (string riderPlayfabID) {
        if (this.ridersWithItemEquipped == null) {
            this.ridersWithItemEquipped = new List<string>();
        }

        // Only the first match is removed; an unknown rider changes nothing, and equippedCards
        // never drops below zero.
        for (int i = 0; i < this.ridersWithItemEquipped.Count; ++i) {
            if (this.ridersWithItemEquipped[i] == riderPlayfabID) {
                this.ridersWithItemEquipped.RemoveAt(i);
                if (this.equippedCards > 0) {
                    this.equippedCards--;
                }
                break;
            }
        }
    }

    #region Data and runtime functions
    public override void Populate(JSONObject source) {
        base.Populate(source);

        // data loaded
        string enumstr = source["Type"].stringValue;
        if (!string.IsNullOrEmpty(enumstr)) {
            // Enum.Parse throws when the name matches no ActionType member; an empty value keeps
            // the current type.
            this.type = (ActionType)System.Enum.Parse(typeof(ActionType), enumstr);
        }

        if (source.HasField("Static")) {
            // Only the exact string "false" sets nonStatic; without the field the previous value
            // stays.
            this.nonStatic = (source["Static"].stringValue == "false");
        }

        // The cast truncates fractional values toward zero.
        this.primaryStatModifier = (int)source["PrimaryStatModifier"].numericValue;
    }
    #endregion
}
