namespace Notification {
    /// <summary>
    /// The "something new" events a badge can watch; each indexes Events.EventNames (its topic)
    /// and Events.PrefKeysToCheck (its unseen counter).
    /// </summary>
    public enum SimpleCheckEvent {
        UNSEEN_BACKDROP,
        UNSEEN_THEME,
        UNSEEN_CARD_FACE,
        UNSEEN_CARD_BACK,
    }
}
