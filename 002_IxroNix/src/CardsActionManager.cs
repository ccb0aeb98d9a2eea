/*
 * Action-card inventory manager that adds queries for cards with at least one copy not equipped,
 * listed by type or counted per type.
 */
using System.Collections.Generic;

public class CardsActionManager : CardsManager<CardsActionManager, CardAction> {
    protected override string assetPath {
        get {
            return string.Empty;
        }
    }

    /// <summary>
    /// A card qualifies when it has copies and more copies than are equipped, e.g. count 2 with 1
    /// equipped.
    /// </summary>
    public List<CardAction> GetOwnedCardsOfType(ActionType type) {
        List<CardAction> ownedCards = new List<CardAction>();

        for(int i = 0; i < collection.Count; ++i) {
            if (collection[i].count > 0 && collection[i].type == type && collection[i].count > collection[i].equippedCards) {
                ownedCards.Add(collection[i]);
            }
        }

        return ownedCards;
    }

    /// <summary>
    /// Adds to the caller's counters without resetting them, so callers pass zeros for a fresh
    /// count. Each qualifying card entry adds 1, however many spare copies it has.
    /// </summary>
    public void GetOwnedCounts(ref int com, ref int bal, ref int str) {

        for (int i = 0; i < collection.Count; ++i) {
            if (collection[i].count > 0 && collection[i].type == ActionType.COMPOSURE && collection[i].count > collection[i].equippedCards) {
                com++;
            } else if (collection[i].count > 0 && collection[i].type == ActionType.BALANCE && collection[i].count > collection[i].equippedCards) {
                bal++;
            } else if (collection[i].count > 0 && collection[i].type == ActionType.STRENGTH && collection[i].count > collection[i].equippedCards) {
                str++;
            }
        }
    }
}
