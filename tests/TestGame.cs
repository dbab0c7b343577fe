using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One running game for the whole test run, as the host starts it: a fresh working directory with
/// the shipped save, the mod's scripts created by the runner's host, and what the game shows kept
/// in Shown.
/// </summary>
public static class TestGame
{
    public static readonly List<string> Shown = new List<string>();
    private static ScriptHost host;

    public static ScriptHost Host
    {
        get
        {
            if (host == null)
            {
                string dir = Path.Combine(Path.GetTempPath(), "zombimod-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(dir, "scripts"));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts", "Zombimod.json"), Path.Combine(dir, "scripts", "Zombimod.json"));
                Directory.SetCurrentDirectory(dir);
                GTA.Host.Output = Shown.Add;
                host = new ScriptHost(typeof(Menu).Assembly);
                host.Frame();
            }
            return host;
        }
    }

    /// <summary>Runs input lines as the runner reads them, and fails on any script error.</summary>
    public static void Do(params string[] lines)
    {
        foreach (var line in lines) Host.Do(line);
        Assert.Empty(Host.Errors);
    }

    /// <summary>Closes every menu, so a test starts from the game with no menu shown.</summary>
    public static void CloseMenus()
    {
        Menu.pool.HideAll();
        Host.Frame();
    }
}
