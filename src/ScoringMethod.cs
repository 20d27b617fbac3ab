/// <summary>
/// How a game is scored. Every method but STANDARD shows the score as money and limits the passes
/// through the deck.
/// </summary>
public enum ScoringMethod {
    STANDARD,
    VEGAS,
    VEGAS_CUMULATIVE,
}
