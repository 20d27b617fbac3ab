using System.Collections.Generic;

/// <summary>
/// A dealt game as the view loads it: how many cards a draw turns and the cards of each container,
/// column by column.
/// </summary>
public interface IBasicGameData {
    int drawCount { get; }

    List<CardModel>[] this[ContainerType type] { get; }
}
