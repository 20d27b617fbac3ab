/*
 * Deals a reproducible game from a game number: it seeds Unity's random generator with that
 * number, so the same number always yields the same deal. PutCardsInFoundations instead fills the
 * foundation columns with every card in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumberedBasicGameData : BasicGameData
{
	protected int mGameNumber;

	public NumberedBasicGameData(int maxDrawCount, int gameNumber) : base(maxDrawCount)
	{
        mGameNumber = gameNumber;
        Debug.Log("game number = " + gameNumber);
	}

    public int gameNumber { get { return this.mGameNumber; } }

	public override void DealCards(GameMode gm)
	{
        // Randomize for once and deal cards into containers
        int cardsCount = 52;
        int[] allCardIds = new int[cardsCount];

        // Generate all available card ids
        for (int i = 0; i < cardsCount; ++i)
        {
            allCardIds[i] = i;
        }

        // Seeds the shared UnityEngine.Random state, which later Random calls elsewhere also draw
        // from.
        Random.InitState(gameNumber);

        // Shuffle the card ids
        List<CardModel>[] deckColumns = cards[(int)ContainerType.DECK];
        List<CardModel>[] tableauColumns = cards[(int)ContainerType.TABLEAU];
        for (int i = 0; i < 28; i++)
        {
            // Picks among the cardsCount ids still unused, then moves the last unused id into the
            // taken slot. With 52 left and index 10, the id at 10 is dealt and slot 10 receives
            // the id from slot 51.
            int randIndex = Random.Range(0, cardsCount);
            tableauColumns[i].Add(new CardModel(allCardIds[randIndex], allCardIds[randIndex], false));
            allCardIds[randIndex] = allCardIds[--cardsCount];
        }

        // The 28 face-down tableau cards plus these 24 face-up deck cards use all 52 ids.
        for (int index = 0; index < 24; index++)
        {
            int randIndex = Random.Range(0, cardsCount);
            CardModel card = new CardModel(allCardIds[randIndex], allCardIds[randIndex], true);
            deckColumns[0].Add(card);
            allCardIds[randIndex] = allCardIds[--cardsCount];
        }
	}

    public void PutCardsInFoundations()
    {
        List<CardModel>[] columns = cards[(int)ContainerType.FOUNDATION];
        // put 4 aces first
        for (int suitColumn = 0; suitColumn < 4; suitColumn++)
        {
            for (int suitRow = 0; suitRow < 13; suitRow++)
            {
                // Column 2, row 12 gives id 50, which is rank 12 and suit index 2.
                int cardId = suitColumn + suitRow * 4;
                columns[suitColumn].Add(new CardModel(cardId, cardId, true));
            }
        }
    }
}
