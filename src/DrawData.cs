/// <summary>
/// The data of a draw operation: how many cards were turned from the stock.
/// </summary>
public class DrawData {
    public int drawCount;

    public DrawData(int drawCount) {
        this.drawCount = drawCount;
    }
}
