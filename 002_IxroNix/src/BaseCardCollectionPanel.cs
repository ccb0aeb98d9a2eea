/*
 * Refills a card selector each time the panel starts tweening in. Subclasses override GetCards to
 * supply the cards, and the base version returns an empty list. The cards are shown
 * non-interactive, with the scroll position reset.
 */
using System.Collections.Generic;
using UnityEngine;
using IxroNix;

internal class BaseCardCollectionPanel : BasePanelUI
{
    public CardSelector selector;

    protected override void OnTweenInBegin()
    {
        base.OnTweenInBegin();

        selector.Clear();

        List<Card> cards = GetCards();
        var collectedCards = new List<Card>();
        var uncollectedCards = new List<Card>();

        // This is a stable partition: cards with a count above zero come first, then the rest, and
        // each group keeps its order. For example, counts [0,2,0,1] become [2,1,0,0].
        for (var i = 0; i < cards.Count; i++)
        {
            if (cards[i].count > 0)
            {
                collectedCards.Add(cards[i]);
            }
            else
            {
                uncollectedCards.Add(cards[i]);
            }
        }

        // The list returned by GetCards is reordered in place, so a subclass that returns a shared
        // list will see that list changed.
        cards.Clear();
        cards.AddRange(collectedCards);
        cards.AddRange(uncollectedCards);

        selector.SetCardSelection(cards);
        selector.ResetScrollRect();
        selector.SetCardsInteractable(false);
    }

    protected virtual List<Card> GetCards()
    {
        return new List<Card>();
    }
}
