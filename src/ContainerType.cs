/// <summary>
/// The three card containers of a game, in the order BasicGameData stores them: the deck (column 0
/// the stock, column 1 the waste), the 8 foundation columns and the 28 pyramid slots.
/// </summary>
public enum ContainerType {
    DECK = 0,
    FOUNDATION = 1,
    TABLEAU = 2,
}
