/// <summary>
/// The data of a move operation: the card taken from one position and put on another.
/// </summary>
public class MoveData {
    public CardPosition fromPosition;
    public CardPosition toPosition;

    public MoveData(CardPosition from, CardPosition to) {
        this.fromPosition = from;
        this.toPosition = to;
    }
}
