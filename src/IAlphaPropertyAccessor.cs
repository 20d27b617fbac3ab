using UnityEngine;

/// <summary>
/// Reads and writes the opacity of one component, so an alpha tween can fade any kind of it.
/// </summary>
public interface IAlphaPropertyAccessor {
    float alpha { get; set; }

    Component alphaComponent { get; }
}
