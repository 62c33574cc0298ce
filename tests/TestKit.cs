using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using ResourceServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A device (its storage) and the resource server with a copy of the sample data; runs the player as a child process.</summary>
public sealed class Device : IDisposable
{
    public readonly string Root = Directory.CreateTempSubdirectory("veldarex-").FullName;
    public readonly string Data;
    public readonly ResourceServer Server;

    public Device()
    {
        Data = Path.Combine(Root, "server");
        foreach (string file in Directory.GetFiles(TestKit.SampleData, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(Data, Path.GetRelativePath(TestKit.SampleData, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        Server = new ResourceServer(Data);
    }

    public string Storage { get { return Path.Combine(Root, "device"); } }
    /// <summary>The app's persistent storage.</summary>
    public string Files { get { return Path.Combine(Storage, "Android/data/com.veldarex.ar/files"); } }
    public string Target(string id) { return Path.Combine(Data, "targets", id + ".jpg"); }

    /// <summary>Runs the player with the typed commands (quit is added) and returns everything it printed.</summary>
    public string Run(string commands, string scene = null, string server = null)
    {
        ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Root };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        if (scene != null) psi.ArgumentList.Add(scene);
        psi.Environment["PLAYER_DATA"] = Storage;
        psi.Environment["VELDAREX_SERVER"] = server ?? Server.BaseUrl;
        using (Process p = Process.Start(psi))
        {
            var stderr = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(commands.Replace("\r", "") + "\nquit\n");
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(120000), "player did not quit");
            Assert.Equal("", stderr.Result);
            return output;
        }
    }

    public void Dispose()
    {
        Server.Dispose();
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}

public static class TestKit
{
    public static string SampleData { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

    /// <summary>The text of the last "show" in the output.</summary>
    public static string LastScreen(string output)
    {
        int start = output.LastIndexOf("=== screen", StringComparison.Ordinal);
        Assert.True(start >= 0, "no screen shown:\n" + output);
        return output.Substring(start, output.IndexOf("=== end", start, StringComparison.Ordinal) - start);
    }

    public static int Count(string output, string text)
    {
        int n = 0;
        for (int i = output.IndexOf(text, StringComparison.Ordinal); i >= 0; i = output.IndexOf(text, i + text.Length, StringComparison.Ordinal)) n++;
        return n;
    }

    /// <summary>In-process engine: a fresh device storage and no objects left from an earlier test.</summary>
    public static string FreshEngine()
    {
        EngineHost.Shutdown();
        EngineHost.Frame();
        Screen.orientation = ScreenOrientation.Portrait;
        EngineHost.NetworkOn = EngineHost.PermissionOn = true;
        EngineHost.CameraPicture = null;
        string storage = Directory.CreateTempSubdirectory("veldarex-engine-").FullName;
        Environment.SetEnvironmentVariable("PLAYER_DATA", storage);
        return storage;
    }

    public static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(); }

    /// <summary>In-process: a fresh engine with the player's scene table, and the named scene built and started.</summary>
    public static void Scene(string name)
    {
        FreshEngine();
        MethodInfo build = typeof(Program).GetMethod("BuildScene", BindingFlags.Static | BindingFlags.NonPublic);
        EngineHost.SceneBuilder = scene => (bool)build.Invoke(null, new object[] { scene });
        EngineHost.LoadScene(name);
        Frames(2);
    }

    /// <summary>Runs frames (2 ms apart, as the player does) until done holds, at most 20 s.</summary>
    public static void FramesUntil(Func<bool> done)
    {
        for (int i = 0; i < 10000 && !done(); i++) { EngineHost.Frame(); System.Threading.Thread.Sleep(2); }
        Assert.True(done(), "timed out");
    }

    /// <summary>The in-process app's server: UserModel reads VELDAREX_SERVER once, so it is set before any test runs.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void StartServer()
    {
        Environment.SetEnvironmentVariable("VELDAREX_SERVER", new ResourceServer(SampleData).BaseUrl);
    }
}
