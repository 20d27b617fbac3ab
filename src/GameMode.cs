/// <summary>
/// How many passes through the stock a game allows. The "game_mode" pref stores these numbers.
/// </summary>
public enum GameMode {
    ONE_RUN = 1,
    THREE_RUNS = 3,
    FIVE_RUNS = 5,
}
