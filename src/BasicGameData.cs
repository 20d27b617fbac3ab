/*
 * Stores a solitaire-style deal as three containers, each an array of columns, each column a list
 * of CardModel ordered by row. The constructor records drawCount and builds the empty columns, and
 * each subclass fills them in DealCards. Three indexers reach one card, one column list or a whole
 * container through the position structs. GetCardPositionById scans for a card by id, and Equals
 * compares two deals card by card.
 */
using System.Collections.Generic;

public abstract class BasicGameData : IBasicGameData
{
    /// <summary>
    /// Indexed as cards[container][column][row], where the container is a ContainerType cast to
    /// int.
    /// </summary>
    protected List<CardModel>[][] cards;

    public abstract void DealCards(GameMode gm);
        
    public BasicGameData(int drawCount)
    {
		this.drawCount = drawCount;
        cards = new List<CardModel>[containerCount][];
        // Must run after the outer array exists, since it fills slots 0 to 2 of it.
        InitEmptyContainers();
    }

    public int containerCount { get { return 3; } }
    
    public int drawCount { get; set; }
    public int drawMode { get; set; }

    public CardModel this[CardPosition position]
    {
        get
        {
            // A position outside the arrays or past the end of a column throws instead of
            // returning null.
            return cards[(int)(position.containerType)][position.col][position.row];
        }
        set
        {
            cards[(int)(position.containerType)][position.col][position.row] = value;
        }
    }

    public List<CardModel> this[ColumnPosition position]
    {
        get
        {
            return cards[(int) position.containerType][position.col];
        }
        set
        {
            cards[(int) position.containerType][position.col] = value;
        }
    }
        
    public List<CardModel>[] this[ContainerType container]
    {
        get
        {
            return cards[(int)container];    
        }
        set
        {
            cards[(int)container] = value;
        }
    }

    public CardPosition GetCardPositionById(int id)
    {
        // Searches containers 0 to 2, then columns, then rows, and returns the first card whose id
        // matches.
        for (int container = 0; container < cards.Length; container++)
        {
            List<CardModel>[] columns = cards[container];
            for (int col = 0; col < columns.Length; col++)
            {
                List<CardModel> column = columns[col];
                for (int row = 0; row < column.Count; row++)
                {
                    if (id == column[row].id)
                    {
                        return new CardPosition((ContainerType)container, col, row);
                    }
                }
            }
        }
        // When no card matches, the result is container 0, column 0, row 0, the same value a card
        // found there would give.
        return default(CardPosition);
    }
    
    protected void InitEmptyContainers()
    {
        // Column counts by container index: index 0 gets 2 columns, 1 gets 8 and 2 gets 28.
        int[] containerSizes = { 2, 8, 28 };
        for (int i = 0; i < containerSizes.Length; i++)
        {
            cards[i] = new List<CardModel>[containerSizes[i]];
            for (int j = 0; j < containerSizes[i]; j++)
            {
                cards[i][j] = new List<CardModel>();
            }
        }
    }

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}

		BasicGameData data = obj as BasicGameData;
		if (data == null)
		{
			return false;
		}

		// Only the cards are compared, so drawCount and drawMode play no part, and
		// CardModel.Equals matches on value and face, not on id.
		for (int c = 0; c < containerCount; c++)
		{
			ContainerType ct = (ContainerType)c;
			for (int col = 0; col < this[ct].Length; col++)
			{
				List<CardModel> sourceCards = this[ct][col];
				List<CardModel> destCards = data[ct][col];

				// Each column must have the same count
				if (sourceCards.Count != destCards.Count)
				{
					return false;
				}

				for (int i = 0; i < sourceCards.Count; i++)
				{
					if (!sourceCards[i].Equals(destCards[i]))
					{
						return false;
					}
				}
			}
		}
		return true;
	}
}
