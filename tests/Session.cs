// What a launch of the game printed, and the screen lines the tests read from it.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>What one launch printed, cut at the echoed commands ("> command").</summary>
public sealed class Session {
    public readonly string Text;
    readonly string[] steps;

    public Session(string text) {
        this.Text = text;
        this.steps = ("\n" + text).Split("\n> ");
    }

    /// <summary>What the n-th run of the command printed (from 0; -1 is the last).</summary>
    public string After(string command, int n = 0) {
        List<string> found = this.steps.Where(s => s.StartsWith(command + "\n") || s == command).ToList();
        return found[n < 0 ? found.Count + n : n];
    }

    /// <summary>The card faces of a dump lying at height y, left to right as dumped.</summary>
    public static string Row(string dump, string y) {
        return string.Join(" ", Regex.Matches(dump, @"PokerCard\(Clone\) \([-\d.]+, " + Regex.Escape(y) + @"\) sprite=(\w+)")
            .Select(m => m.Groups[1].Value));
    }
}
