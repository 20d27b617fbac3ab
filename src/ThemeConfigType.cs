/// <summary>
/// The kinds of theme item a player can pick; Undefined stands for an unknown store reply.
/// </summary>
public enum ThemeConfigType {
    Undefined,
    Backdrop,
    MainTheme,
    CardFace,
    CardBack,
}
