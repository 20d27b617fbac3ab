/*
 * Deals a fixed layout chosen by index from nine preset strings. Each card is a bracketed token
 * such as [+KS], made of a sign for the face, a rank and a suit letter, and tokens are grouped
 * with '|'. DealCards reads the tokens left to right, giving one to each tableau column in turn
 * and the rest to the first deck column, which is then reversed. Each card's id is set equal to
 * its value, so it keeps its place in the 52-card numbering.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Provides game data dealt from one of a set of preset tableau layouts.
/// </summary>
public class PresetTableauCardsGameData : BasicGameData
{
	/// <summary>
	/// Must lie in 0 to 8, the indices of presetTableu; other values throw in DealCards.
	/// </summary>
	private int mPresetIndex;

	/// <summary>
	/// Each string holds 28 tokens in groups of 1 to 7, followed by 24 tokens in groups of 6.
	/// </summary>
	readonly private string[] presetTableu = {
	"[+KS]|[+3S][+4D]|[+9C][+5S][+7S]|[+9S][+QS][+QC][+4C]|[+AC][+AD][+JH][+KD][+4H]|[+6H][+9D][+2S][+8S][+3H][+5D]|[+JS][+10C][+5C][+JC][+2C][+3C][+AS]|[+KC][+8H][+2H][+QH][+10D][+10S]|[+7H][+KH][+6D][+8D][+6S][+7C]|[+4S][+JD][+QD][+3D][+AH][+6C]|[+8C][+9H][+5H][+7D][+2D][+10H]",
	"[+2H]|[+5H][+JS]|[+6S][+7D][+10H]|[+QH][+3C][+5S][+2C]|[+QC][+9D][+4S][+10D][+AH]|[+7S][+JH][+3H][+6C][+KH][+9S]|[+5C][+4D][+QD][+10S][+2D][+KS][+7C]|[+6D][+9C][+4C][+3D][+JC][+8C]|[+8H][+8D][+AS][+AC][+KD][+KC]|[+QS][+2S][+5D][+9H][+10C][+6H]|[+7H][+JD][+3S][+4H][+AD][+8S]",
	"[+QD]|[+JS][+2D]|[+JH][+JC][+6S]|[+6C][+5H][+8H][+10C]|[+9H][+10D][+10S][+7H][+5C]|[+KH][+QC][+KC][+4H][+7D][+2H]|[+9S][+4C][+KD][+8D][+4S][+7C][+2C]|[+3C][+AH][+8C][+9D][+6H][+5S]|[+3S][+AC][+KS][+QH][+3H][+4D]|[+10H][+AD][+2S][+QS][+5D][+6D]|[+8S][+JD][+9C][+AS][+7S][+3D]",
	"[+AC]|[+KD][+3D]|[+10H][+KH][+4H]|[+QD][+9C][+3S][+5H]|[+8C][+9D][+JD][+QS][+AH]|[+8D][+7S][+6H][+7D][+6S][+2D]|[+8H][+6D][+KS][+KC][+2C][+5C][+JC]|[+JH][+7H][+10D][+3C][+4S][+5S]|[+4C][+10C][+QH][+AS][+2H][+9S]|[+7C][+8S][+10S][+4D][+5D][+2S]|[+QC][+AD][+6C][+3H][+9H][+JS]",
	"[+QS]|[+4S][+JH]|[+8C][+10H][+9C]|[+2H][+JC][+10C][+5H]|[+6S][+8S][+5S][+3S][+KC]|[+QC][+3H][+AD][+9S][+6C][+QD]|[+JS][+6D][+4D][+9H][+AC][+10D][+7C]|[+2S][+7D][+KD][+2D][+3C][+8D]|[+4H][+KS][+KH][+7H][+AH][+5C]|[+10S][+QH][+9D][+6H][+2C][+7S]|[+8H][+JD][+4C][+AS][+3D][+5D]",
	"[+6D]|[+4C][+9H]|[+3D][+10H][+AD]|[+5S][+4H][+KH][+JD]|[+JS][+3S][+JH][+7S][+9S]|[+9C][+7H][+10C][+AS][+6C][+10S]|[+2H][+5C][+6S][+KD][+5D][+3C][+QS]|[+KC][+QD][+7C][+8C][+2S][+2C]|[+KS][+8S][+8D][+4D][+QC][+AH]|[+9D][+JC][+3H][+10D][+7D][+2D]|[+5H][+4S][+6H][+QH][+8H][+AC]",
	"[+4H]|[+JS][+2D]|[+4S][+2H][+JC]|[+4D][+6C][+QS][+10D]|[+5S][+QH][+9D][+QC][+AH]|[+7D][+AC][+8S][+JH][+10H][+7C]|[+5C][+8D][+6D][+KC][+3S][+7H][+6H]|[+KD][+AS][+9H][+8H][+KH][+10S]|[+9C][+3D][+KS][+5H][+3C][+2S]|[+4C][+QD][+AD][+6S][+8C][+10C]|[+JD][+7S][+5D][+2C][+3H][+9S]",
	"[+10H]|[+6H][+5H]|[+QD][+JC][+4S]|[+4H][+6D][+10C][+2H]|[+8C][+JD][+JH][+QS][+3C]|[+9S][+KC][+QC][+9D][+4C][+AS]|[+3H][+10S][+3S][+2C][+7S][+5C][+AH]|[+KH][+AD][+KD][+8D][+5S][+7H]|[+2D][+6S][+7C][+8H][+9C][+KS]|[+JS][+4D][+3D][+AC][+QH][+10D]|[+2S][+7D][+8S][+6C][+5D][+9H]",
	"[+5H]|[+5C][+7D]|[+5S][+8D][+6C]|[+KD][+7C][+4D][+6S]|[+AH][+7S][+8C][+KS][+10S]|[+9D][+6D][+QC][+JH][+KH][+2D]|[+4S][+3H][+KC][+10H][+AD][+9S][+2S]|[+10D][+9H][+8H][+QS][+3D][+3S]|[+4H][+JS][+2H][+JD][+AC][+QH]|[+5D][+7H][+10C][+9C][+4C][+3C]|[+2C][+JC][+8S][+AS][+QD][+6H]",
	};

	public PresetTableauCardsGameData (int maxDrawCount, int presetIndex) : base(maxDrawCount)
	{
		mPresetIndex = presetIndex;
	}

	public int presetIndex
	{
		get
		{
			return mPresetIndex;
		}
	}

	public override void DealCards(GameMode gm)
	{
		string boardString = presetTableu[mPresetIndex];

		List<CardModel>[] deckColumns = cards[(int)ContainerType.DECK];
		List<CardModel>[] tableauColumns = cards[(int)ContainerType.TABLEAU];
		int sBracket = -1;
		int eBracket = -1;
		
		int cardValue;
		bool frontShown;
		for (int col = 0; col < tableauColumns.Length; col++)
		{
			// Searching from just past the last closing bracket finds the next token, whatever
			// separator lies between.
			sBracket = boardString.IndexOf('[', eBracket + 1);
			eBracket = boardString.IndexOf(']', sBracket + 1);
			
			// The text between the brackets goes to FromString; "+KS" gives value 51 with the
			// front shown.
			CardModel.FromString(boardString.Substring(sBracket + 1, eBracket - sBracket - 1), out cardValue, out frontShown);
			tableauColumns[col].Add(new CardModel(Mathf.Abs(cardValue), cardValue, frontShown));
			if (boardString[eBracket + 1] == '|')
			{
				eBracket++;
			}
		}

		while (true)
		{
			sBracket = boardString.IndexOf('[', eBracket + 1);
			eBracket = boardString.IndexOf(']', sBracket + 1);
			CardModel.FromString(boardString.Substring(sBracket + 1, eBracket - sBracket - 1), out cardValue, out frontShown);
			deckColumns[0].Add(new CardModel(Mathf.Abs(cardValue), cardValue, frontShown));
			// Stops once the closing bracket is the final character, so the string must end with
			// ']'.
			if (eBracket >= boardString.Length - 1)
			{
				break;
			}
			if (boardString[eBracket + 1] == '|')
			{
				eBracket++;
			}
		}

		// Reversal puts the last token of the string at index 0 of the deck and the first deck
		// token at the end.
		deckColumns[0].Reverse();
	}
}
