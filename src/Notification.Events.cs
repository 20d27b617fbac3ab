namespace Notification {
    /// <summary>
    /// For each SimpleCheckEvent, in its order: the topic published when its unseen count changes,
    /// and the int pref holding that count.
    /// </summary>
    public static class Events {
        public static readonly string[] EventNames = {
            "unseen_backdrop_change",
            "unseen_theme_change",
            "unseen_cardface_change",
            "unseen_cardback_change",
        };

        public static readonly string[] PrefKeysToCheck = {
            "unseen_new_backdrop_count",
            "unseen_new_theme_count",
            "unseen_new_cardface_count",
            "unseen_new_cardback_count",
        };
    }
}
