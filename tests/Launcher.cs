// Starts the game as a person does: the built player (copied beside the tests) in a process of its own,
// on a data folder of the test's own, playing a script of commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;

/// <summary>One player's data folder and the launches of the game on it.</summary>
public sealed class Launcher : IDisposable {
    /// <summary>The project root: the folder holding Solitaire.sln above the tests.</summary>
    internal static readonly string Root = FindRoot(AppContext.BaseDirectory);

    public readonly string Data = Path.Combine(Path.GetTempPath(), "solitaire-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>Environment variables the launched game gets (e.g. SOLITAIRE_ROOT for a copy of the project).</summary>
    public readonly Dictionary<string, string> Variables = new Dictionary<string, string>();

    /// <summary>
    /// What the host stand-in answers (stubs/Android/host.json); a test may change it before a launch. Each launch gets a copy whose store file server listens on a loopback port that was
    /// free, so players run side by side.
    /// </summary>
    public readonly JsonNode Host = JsonNode.Parse(File.ReadAllText(Path.Combine(Root, "stubs", "Android", "host.json")));

    public Launcher() {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        this.Host["server"]["port"] = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
    }

    /// <summary>
    /// Runs <c>dotnet Player.dll [--fresh] --data DIR script</c> with the commands as the script and returns
    /// what it printed. Without <paramref name="fresh"/> the folder's progress is kept (a later launch).
    /// </summary>
    public Session Launch(bool fresh, params string[] commands) {
        string script = this.Data + ".txt";
        File.WriteAllText(script, string.Join("\n", commands) + "\n");
        ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        if (fresh) {
            info.ArgumentList.Add("--fresh");
        }
        info.ArgumentList.Add("--data");
        info.ArgumentList.Add(this.Data);
        info.ArgumentList.Add(script);
        info.Environment["SOLITAIRE_ROOT"] = Root;
        info.Environment["SOLITAIRE_HOST_JSON"] = this.Data + ".host.json";
        File.WriteAllText(this.Data + ".host.json", this.Host.ToJsonString());
        foreach (KeyValuePair<string, string> variable in this.Variables) {
            info.Environment[variable.Key] = variable.Value;
        }
        using (Process p = Process.Start(info)) {
            var errors = p.StandardError.ReadToEndAsync();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            File.Delete(script);
            File.Delete(this.Data + ".host.json");
            return new Session(output + errors.Result);
        }
    }

    /// <summary>Writes the saved values (the PlayerPrefs file) that the next launch reads.</summary>
    public void SavePrefs(string json) {
        Directory.CreateDirectory(this.Data);
        File.WriteAllText(Path.Combine(this.Data, "playerprefs.json"), json);
    }

    public void Dispose() {
        if (Directory.Exists(this.Data)) {
            Directory.Delete(this.Data, true);
        }
    }

    /// <summary>Ends a game run in this process: every object it left goes, the kept-on-load ones too.</summary>
    public static void ClearEngine() {
        foreach (UnityEngine.GameObject go in UnityEngine.EngineLoop.roots.ToList()) {
            UnityEngine.EngineLoop.DestroyNow(go);
        }
    }

    static string FindRoot(string dir) {
        while (!File.Exists(Path.Combine(dir, "Solitaire.sln"))) {
            dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
        }
        return dir;
    }
}
