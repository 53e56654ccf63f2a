using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * Handles the playing(removing units from hand) and cylcing(drawing cards again) logic.
 * by playing units.
 */
public class PlayerDeckHandler {
    public List<string> PlayerDeck = null;
    public int PlayerDeckSize = 0;
    public int PlayerHandSize = 0;

    /**
     * This cycle contains the shuffled player deck. The first PlayerHandSize entries form the hand, the entry after them is the previewed card.
     * After playing a card, the played card gets put at the end of the cycle and its spot gets replaced with the previewed card.
     * We put the played card at the end because we don't want to show the same card again an instant after we play it.
    */
    public List<string> PlayerHandCycle = null;
    /// <summary>
    /// GetRange returns a new list each call, so changes to it never reach the cycle.
    /// </summary>
    public List<string> PlayerHand { get { return PlayerHandCycle.GetRange(0, PlayerHandSize); } }
    public string PreviewedCard { get { return PlayerHandCycle[PlayerHandSize]; } }
    public int PreviewCardPos { get { return PlayerHandSize; } }

    public void Setup(List<string> playerDeck, int deckSize, int handSize) {
        PlayerDeck = playerDeck;
        PlayerDeckSize = deckSize;
        PlayerHandSize = handSize;

        PlayerHandCycle = GenerateRandomCardCycle(PlayerDeck, PlayerDeckSize);
    }

    public void ShuffleCards() {
        PlayerHandCycle = GenerateRandomCardCycle(PlayerDeck, PlayerDeckSize);
    }

    /// <summary>
    /// Draws without replacement, so the result is a permutation of the first deckSize cards;
    /// deckSize must not exceed the list count.
    /// </summary>
    List<string> GenerateRandomCardCycle(List<string> cardsToShuffle, int deckSize) {
        List<string> copy = new List<string>(cardsToShuffle);
        List<string> result = new List<string>();

        int index;
        for (int currentCount = deckSize; currentCount > 0; currentCount--) {
            index = UnityEngine.Random.Range(0, currentCount);
            result.Add(copy[index]);
            copy.RemoveAt(index);
        }

        return result;
    }

    public void HandleCardPlayed(string cardId) {
        UseUpCardWithId(cardId);
    }

    void UseUpCardWithId(string selectedCardId) {
        // Finds the first match, which is always a hand slot if the id is in the hand; an id that
        // is missing gives -1 and the indexer throws.
        int pos = PlayerHandCycle.FindIndex(x => x == selectedCardId);
        UseUpCardAtPos(pos);
    }
    void UseUpCardAtPos(int selectedCardPos) {
        // Order matters: the played card is appended before the preview entry is removed, so the
        // cycle keeps its length. With hand 4, [A,B,C,D,E,F] playing B gives [A,E,C,D,F,B].
        AppendSelectedCardToEndOfCylce(selectedCardPos);
        MovePreviewCardToSelectedPos(selectedCardPos);
    }

    void AppendSelectedCardToEndOfCylce(int selectedCardPos) {
        PlayerHandCycle.Add(PlayerHandCycle[selectedCardPos]);
    }
    void MovePreviewCardToSelectedPos(int selectedCardPos) {
        int previewCardPos = PlayerHandSize;
        PlayerHandCycle[selectedCardPos] = PlayerHandCycle[previewCardPos];
        PlayerHandCycle.RemoveAt(previewCardPos);
    }

    public void SetPlayerDeckCycle(List<string> cycle) {
        PlayerHandCycle = cycle;
    }
}
