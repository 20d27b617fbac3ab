/*
 * Represents a playing card packed into one signed integer: the magnitude minus one encodes rank
 * times four plus suit, and the sign tells whether the face is shown. The properties decode and
 * rewrite that integer. FromString and ToString convert to and from text such as "+10H" and
 * "+10♥", and Equals compares only the packed value.
 */
using System;
using UnityEngine;

public class CardModel : ICloneable {
	public enum Suit {
		DIAMOND, // ♦
		CLUB, // ♣
		HEART, // ♥
		SPADE, // ♠
	}

	public enum SuitColor {
		BLACK,
		RED,
	}

	public enum CardNumber {
		NUM_A, NUM_2, NUM_3, NUM_4, NUM_5, NUM_6, NUM_7, NUM_8, NUM_9, NUM_10, NUM_J, NUM_Q, NUM_K,
	}

	static readonly char[] suitSigns = { '♦', '♣', '♥', '♠' };
	static readonly char[] suitChars = { 'D', 'C', 'H', 'S' };
	static readonly string[] numberStrs = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
	int mId;
	public int mCardValue;
	public Suit curSuit = Suit.SPADE;

	public CardModel (int id, int value, bool frontShown)
	{
		mId = id;
		// Adding one keeps value 0 from being stored as 0, so its sign can hold the face: value 0
		// becomes 1 when shown and -1 when hidden.
		mCardValue = frontShown ? value + 1 : -value - 1;
	}

	public int id
	{
		get
		{
			return mId;
		}
	}

	public static SuitColor GetSuitColor(Suit suit)
	{
		// Even suits (DIAMOND, HEART) give 1, which is RED, and odd suits give 0, which is BLACK.
		return (SuitColor)(1 - (int)suit % 2);
	}

	public bool frontIsShown
	{
		get
		{
			return mCardValue > 0;
		}

		set
		{
			mCardValue = value ? Mathf.Abs(mCardValue) : -Mathf.Abs(mCardValue);
		}
	}

	public Suit suit
	{
		get
		{
			// For a stored value of 39, (39 - 1) % 4 = 2 gives HEART, and cardNumber is 38 / 4 =
			// 9, the "10".
			return (Suit)((Mathf.Abs(mCardValue) - 1) % 4);
		}

		set
		{
			curSuit = value;
			// The suit lives in the stored value, which keeps its rank and face.
			mCardValue = (frontIsShown ? 1 : -1) * (cardNumber * 4 + (int)value + 1);
		}
	}

	public int cardNumber
	{
		get
		{
			return (Mathf.Abs(mCardValue) - 1) / 4;
		}
	}

	public SuitColor suitColor
	{
		get
		{
			return GetSuitColor(suit);
		}
	}

	public object Clone ()
	{
		return this.MemberwiseClone();
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}

		CardModel cardModel = obj as CardModel;
		if (cardModel != null)
		{
			// Two cards with different ids but the same rank, suit and face count as equal.
			return cardModel.mCardValue == mCardValue;
		}
		
		return false;
	}

	public override string ToString ()
	{
		return (frontIsShown ? '+' : '-') + CardModel.numberStrs[this.cardNumber] + CardModel.suitSigns[(int)this.suit];
	}

	public static void FromString(string str, out int value, out bool frontShown)
	{
		char suitChar = str[str.Length - 1];
		frontShown = str[0] == '+';
		// The text is a sign, a rank string and a suit letter: "+10H" gives rank index 9 and suit
		// 2, so value = 2 + 9 * 4 = 38.
		int numberIndex = System.Array.IndexOf(CardModel.numberStrs, str.Substring(1, str.Length - 2));
		value = System.Array.IndexOf(CardModel.suitChars, suitChar) + Mathf.Abs(numberIndex) * CardModel.suitChars.Length;
	}

    public string GetName()
    {
        return CardModel.suitSigns[(int)this.suit] + CardModel.numberStrs[this.cardNumber];
    }
}
