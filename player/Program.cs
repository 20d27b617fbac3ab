// The start of the game without a phone: loads the main scene, lets its frames run and plays it from
// typed commands (a script file or standard input), showing after each what changed on the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// dotnet run --project player [-- [--data DIR] [--fresh] [script.txt]]
/// Commands, one a line (blank lines and # comments skipped): wait SECONDS · click PATH · tap TARGET ·
/// drag TARGET TARGET · toggle PATH · type PATH TEXT · key KEY · resume · dump [PATH] · quit.
/// </summary>
public static class Program {
    public static int Main(string[] args) {
        string script = null;
        string data = null;
        bool fresh = false;
        for (int i = 0; i < args.Length; i++) {
            if (args[i] == "--data" && i + 1 < args.Length) {
                data = args[++i];
            } else if (args[i] == "--fresh") {
                fresh = true;
            } else {
                script = args[i];
            }
        }
        // A person's runs keep their progress in the project's .playerdata unless told otherwise.
        if (data == null) {
            data = Path.Combine(Path.GetDirectoryName(Application.dataPath), ".playerdata");
        }
        data = Path.GetFullPath(data);
        if (fresh && Directory.Exists(data)) {
            Directory.Delete(data, true);
        }
        Environment.SetEnvironmentVariable("SOLITAIRE_DATA", data);

        // Log lines print as they come; the host's own lines keep just their [host] mark.
        Debug.logSink = line => Console.WriteLine(line.StartsWith("[log] [host]") ? line.Substring(6) : line);
        TextReader input = script != null ? new StreamReader(script) : Console.In;
        bool echo = script != null || Console.IsInputRedirected;

        SceneManager.LoadScene("Main");
        EngineLoop.RunFrames(5);
        string screen = Driver.Dump();
        while (!Application.quitRequested) {
            if (!echo) {
                Console.Write("> ");
            }
            string line = input.ReadLine();
            if (line == null) {
                break;
            }
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) {
                continue;
            }
            if (echo) {
                Console.WriteLine("> " + line);
            }
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words[0] == "quit") {
                break;
            }
            try {
                if (Run(words)) {
                    string now = Driver.Dump();
                    PrintChanges(screen, now);
                    screen = now;
                }
            } catch (Exception e) {
                Console.WriteLine("! " + e.Message);
            }
        }
        if (Application.quitRequested) {
            Console.WriteLine("(the game quit)");
        }
        // Closing the app keeps what the game set, as Unity writes PlayerPrefs on quit.
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Runs one command through the Driver; false when it only looked (dump).</summary>
    static bool Run(string[] w) {
        string rest = w.Length > 1 ? string.Join(" ", w, 1, w.Length - 1) : null;
        if (w[0] == "dump") {
            Console.Write(Driver.Dump(rest));
            return false;
        }
        if (w[0] == "resume") {
            // The app was left for a while and comes back: Android resumes the host's activity.
            new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call("onResume");
            EngineLoop.RunFrames(3);
            return true;
        }
        int needed = w[0] == "drag" || w[0] == "type" ? 3 : 2;
        if (w.Length < needed) {
            throw new ArgumentException("usage: wait SECONDS · click PATH · tap TARGET · drag TARGET TARGET · "
                + "toggle PATH · type PATH TEXT · key KEY · resume · dump [PATH] · quit");
        }
        switch (w[0]) {
        case "wait": Driver.Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
        case "click": Driver.Click(rest); break;
        case "tap": Driver.Tap(rest); break;
        case "drag": Driver.Drag(w[1], w[2]); break;
        case "toggle": Driver.Toggle(rest); break;
        case "type": Driver.Type(w[1], w[2]); break;
        case "key": Driver.Key((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
        default: throw new ArgumentException("unknown command " + w[0]);
        }
        return true;
    }

    /// <summary>
    /// The lines of the screen that went (-) and came (+), each named by its full path, so a line is
    /// clear without the indentation around it.
    /// </summary>
    static void PrintChanges(string before, string after) {
        List<string> old = Paths(before);
        List<string> now = Paths(after);
        Dictionary<string, int> left = Count(now);
        foreach (string l in old) {
            if (!Take(left, l)) {
                Console.WriteLine("- " + l);
            }
        }
        left = Count(old);
        foreach (string l in now) {
            if (!Take(left, l)) {
                Console.WriteLine("+ " + l);
            }
        }
    }

    static List<string> Paths(string dump) {
        List<string> result = new List<string>();
        List<string> names = new List<string>();
        foreach (string line in dump.Split('\n', StringSplitOptions.RemoveEmptyEntries)) {
            string text = line.TrimStart(' ');
            int depth = (line.Length - text.Length) / 2;
            names.RemoveRange(depth, names.Count - depth);
            int open = text.IndexOf(" (");
            names.Add(open < 0 ? text : text.Substring(0, open));
            result.Add(string.Join("/", names) + (open < 0 ? "" : text.Substring(open)));
        }
        return result;
    }

    static Dictionary<string, int> Count(List<string> lines) {
        Dictionary<string, int> counts = new Dictionary<string, int>();
        foreach (string l in lines) {
            counts[l] = counts.TryGetValue(l, out int n) ? n + 1 : 1;
        }
        return counts;
    }

    static bool Take(Dictionary<string, int> counts, string line) {
        if (counts.TryGetValue(line, out int n) && n > 0) {
            counts[line] = n - 1;
            return true;
        }
        return false;
    }
}
