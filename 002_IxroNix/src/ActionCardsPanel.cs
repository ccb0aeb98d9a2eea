/*
 * Supplies the collection panel with the action card manager's collection, copied into a new
 * List<Card> so the base panel's reordering leaves the manager's list untouched.
 */
using System.Collections.Generic;

class ActionCardsPanel : BaseCardCollectionPanel
{
    protected override List<Card> GetCards()
    {
        List<CardAction> cardActions = SingletonBehaviour<CardsActionManager>.Instance.Collection;

        List<Card> cards = new List<Card>();
        for (int i = 0; i < cardActions.Count; i++)
            cards.Add(cardActions[i]);

        return cards;
    }
}
