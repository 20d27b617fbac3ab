using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's settings and counters, kept in PlayerPrefs (bools as 0/1). A key never written reads
/// as its default: the few below, otherwise 0, false or "". Setting a key to a different value
/// calls that key's listeners at once with the key. Save writes everything to disk.
/// </summary>
public class Prefs {
    public const string KEY_GAME_MODE = "game_mode";
    public const string KEY_CHALLENGE_ENTRY_TIME_LAST = "challenge_entry_time_last";
    private const string KEY_SCORING_METHOD = "scoring_method";

    /// <summary>
    /// log_t -1 means no earlier login; a new player starts with one pass and one card a draw, auto
    /// hint on, and the first-game refill allowed.
    /// </summary>
    private static readonly Dictionary<string, int> sIntDefaults = new Dictionary<string, int> {
        { "log_t", -1 },
        { KEY_GAME_MODE, (int)GameMode.ONE_RUN },
        { "draw_mode", 1 },
        { "auto_hint", 1 },
        { "new_user_first_game", 1 },
        { "can_use_refill", 1 },
    };

    private static Prefs sInstance;

    public static Prefs Instance {
        get {
            if (sInstance == null) {
                sInstance = new Prefs();
            }
            return sInstance;
        }
    }

    private Dictionary<string, List<Action<string>>> mListeners = new Dictionary<string, List<Action<string>>>();

    public int GetInt(string key) {
        int defaultValue;
        sIntDefaults.TryGetValue(key, out defaultValue);
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public void SetInt(string key, int value) {
        bool changed = this.GetInt(key) != value;
        PlayerPrefs.SetInt(key, value);
        if (changed) {
            this.NotifyValueChange(key);
        }
    }

    public bool GetBool(string key) {
        return this.GetInt(key) != 0;
    }

    public void SetBool(string key, bool value) {
        this.SetInt(key, value ? 1 : 0);
    }

    public string GetString(string key) {
        return PlayerPrefs.GetString(key, string.Empty);
    }

    public void SetString(string key, string value) {
        bool changed = this.GetString(key) != value;
        PlayerPrefs.SetString(key, value);
        if (changed) {
            this.NotifyValueChange(key);
        }
    }

    public bool ContainsKey(string key) {
        return PlayerPrefs.HasKey(key);
    }

    public void Save() {
        PlayerPrefs.Save();
    }

    public ScoringMethod GetScoringMethod() {
        return (ScoringMethod)this.GetInt(KEY_SCORING_METHOD);
    }

    /// <summary>
    /// Each scoring method keeps its own best score.
    /// </summary>
    public static string GetBestScoreKey(ScoringMethod method) {
        return "best_score_" + method.ToString().ToLower();
    }

    public void AddOnValueChangeListener(string key, Action<string> listener) {
        List<Action<string>> listeners;
        if (!this.mListeners.TryGetValue(key, out listeners)) {
            listeners = new List<Action<string>>();
            this.mListeners[key] = listeners;
        }
        listeners.Add(listener);
    }

    public void RemoveOnValueChangeListener(string key, Action<string> listener) {
        List<Action<string>> listeners;
        if (this.mListeners.TryGetValue(key, out listeners)) {
            listeners.Remove(listener);
        }
    }

    private void NotifyValueChange(string key) {
        List<Action<string>> listeners;
        if (this.mListeners.TryGetValue(key, out listeners)) {
            // A copy, so a listener may add or remove listeners.
            foreach (Action<string> listener in listeners.ToArray()) {
                listener(key);
            }
        }
    }
}
