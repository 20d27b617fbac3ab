/*
 * Defines small value types that address BasicGameData: CardPosition names a container, column and
 * row, and ColumnPosition names the same without the row. HintPosition and HintMoveData bundle
 * positions with counts and an Operation.Type, CurGameMode wraps a GameMode, and Operation pairs a
 * Type with an untyped payload.
 */
using UnityEngine;

public struct CardPosition {
    public ContainerType containerType;
	public int col;
	public int row;
    
    public CardPosition(ContainerType containerType, int col, int row)
	{
        this.containerType = containerType;
		this.col = col;
		this.row = row;
	}

	public static bool operator==(CardPosition p1, CardPosition p2)
	{
		if ((object)p1 == null && (object)p2 != null
		    || (object)p1 != null && (object)p2 == null)
			return false;
		if ((object)p1 == null && (object)p2 == null)
			return true;

		// Positions are equal only when all three fields match, so (TABLEAU, 3, 0) and (TABLEAU,
		// 3, 1) differ.
		return p1.containerType == p2.containerType && p1.col == p2.col && p1.row == p2.row;
	}

	public static bool operator!=(CardPosition p1, CardPosition p2)
	{
		return !(p1 == p2);
	}

	public override string ToString()
	{
		return string.Format ("[CardPosition] == {0},{1},{2}", containerType, col, row);
	}

	public override bool Equals(object obj)
	{
		// ValueType.Equals compares the fields of two CardPositions, which agrees with the ==
		// operator.
		return base.Equals(obj);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
}

public struct ColumnPosition {
    public ContainerType containerType;
	public int col;
	
	public ColumnPosition(ContainerType containerType, int col)
	{
        this.containerType = containerType;
		this.col = col;
	}

	/// <summary>
	/// Keeps the container and column and drops the row, giving the column that holds the card.
	/// </summary>
	public ColumnPosition(CardPosition cardPosition)
	{
        containerType = cardPosition.containerType;
		col = cardPosition.col;
	}
	
	public static bool operator==(ColumnPosition p1, ColumnPosition p2)
	{
        return p1.containerType == p2.containerType && p1.col == p2.col;
	}
	
	public static bool operator!=(ColumnPosition p1, ColumnPosition p2)
	{
        // Written out field by field, but it is true exactly when == is false.
        return p1.containerType != p2.containerType || p1.col != p2.col;
	}
	
	public override string ToString()
	{
		return string.Format ("[ColumnPosition] == {0},{1}", containerType, col);
	}

	public override bool Equals(object obj)
	{
		return base.Equals(obj);
	}
	
	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
}

public class HintPosition{
	public CardPosition hintPosition;
	public int numsOfShown;
	public HintPosition(CardPosition pos, int shownCount)
	{
		hintPosition = pos;
		numsOfShown = shownCount;
	}
}

public class HintMoveData{
	public Operation.Type hintType;
	public CardPosition fromPosition;
	public CardPosition targetPosition;
	public int sz;
	
	public HintMoveData(Operation.Type type, CardPosition fPosition, CardPosition tPosition, int s)
	{
		hintType = type;
		fromPosition = fPosition;
		targetPosition = tPosition;
		sz = s;
	}
}

public class CurGameMode{
	public GameMode gameMode;
	
	public CurGameMode(GameMode gm)
	{
		gameMode = gm;
	}
}

public class Operation {

	public enum Type {
		CONCAT,
		CONCAT_REVEAL,
		DRAW,
		COLLECT,
		ELIMINATE,
        DRAWTOLEFT,
        FLIP
	}

	Type mType;
	/// <summary>
	/// The payload type is not fixed, so whoever reads data must know what was stored for this
	/// type.
	/// </summary>
	object mData;

	public Operation (Type type, object data)
	{
		mType = type;
		mData = data;
	}

	public Type type
	{
		get
		{
			return mType;
		}
	}

	public object data
	{
		get
		{
			return mData;
		}
	}

	public override string ToString ()
	{
		// string.Format prints a null data as an empty string.
		return string.Format ("[Operation: type={0}, data={1}]", type, data);
	}
}
