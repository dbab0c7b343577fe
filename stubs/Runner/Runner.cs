// Stand-in for the game's script runtime (the host program): it loads the mod's assembly, creates
// every Script class the way the runtime does and drives them frame by frame from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA;
using Control = GTA.Control;

public class ScriptHost
{
    public readonly List<Script> Scripts = new List<Script>();
    /// <summary>Errors thrown by the scripts; like the runtime, a script that throws is aborted.</summary>
    public readonly List<Exception> Errors = new List<Exception>();

    /// <summary>Creates the mod's scripts in the order the code needs: PlayerJson first (its
    /// constructor makes the current outfit that Menu's constructor reads), then Menu (its
    /// constructor sets up the relationship groups that the others read), then the rest in
    /// assembly order.</summary>
    public ScriptHost(Assembly mod)
    {
        var types = mod.GetTypes().Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract)
            .OrderBy(t => t.Name == "PlayerJson" ? 0 : t.Name == "Menu" ? 1 : 2);
        foreach (var type in types)
        {
            try { Scripts.Add((Script)Activator.CreateInstance(type)); }
            catch (TargetInvocationException e) { Fail(type.Name, e.InnerException); }
        }
    }

    public void Frame()
    {
        Host.BeginFrame();
        foreach (var script in Scripts.ToList())
        {
            try { script.HostTick(); }
            catch (Exception e) { Fail(script.GetType().Name, e); Scripts.Remove(script); script.HostAbort(); }
        }
    }

    public void Run(int ms)
    {
        int end = Game.GameTime + ms;
        do Frame(); while (Game.GameTime < end);
    }

    public void KeyDown(Keys key)
    {
        foreach (var script in Scripts.ToList())
        {
            try { script.HostKeyDown(new KeyEventArgs(key)); }
            catch (Exception e) { Fail(script.GetType().Name, e); }
        }
    }

    public void Stop()
    {
        foreach (var script in Scripts) script.HostAbort();
        Scripts.Clear();
    }

    /// <summary>One line of input: a key (optionally Shift+, Ctrl+, Alt+), a control, "hold
    /// Control ms", "wait ms", "type text" or "cancel" for the on-screen keyboard. A frame follows.</summary>
    public void Do(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0].ToLowerInvariant())
        {
            case "": break;
            case "wait": Run(int.Parse(rest)); return;
            case "hold":
                var parts = rest.Split(' ');
                Host.Hold(ParseControl(parts[0]), int.Parse(parts[1]));
                Run(int.Parse(parts[1]));
                return;
            case "type": Host.KeyboardAnswers.Enqueue(rest); break;
            case "cancel": Host.KeyboardAnswers.Enqueue(null); break;
            case "weapon": Game.Player.Character.Weapons.Select((WeaponHash)Enum.Parse(typeof(WeaponHash), rest, true)); break;
            default:
                if (TryParseKey(words[0], out Keys key)) KeyDown(key);
                else Host.Press(ParseControl(words[0]));
                break;
        }
        Frame();
    }

    static bool TryParseKey(string text, out Keys key)
    {
        key = Keys.None;
        foreach (var part in text.Split('+'))
        {
            string name = part.Equals("ctrl", StringComparison.OrdinalIgnoreCase) ? "Control" : part;
            if (!Enum.TryParse(name, true, out Keys k) || int.TryParse(name, out _)) return false;
            key |= k;
        }
        return true;
    }

    static Control ParseControl(string text) => (Control)Enum.Parse(typeof(Control), text, true);

    void Fail(string script, Exception e)
    {
        Errors.Add(e);
        Console.Error.WriteLine("[error] " + script + ": " + e);
    }
}

public static class Runner
{
    public static int Main()
    {
        // The save file (JsonDatas.jsonPath, not read here: that would load it) lives in the
        // working directory, as in the game folder; the shipped default is copied there on the
        // first start and kept after.
        string save = "scripts/Zombimod.json";
        if (!File.Exists(save))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(save));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, save), save);
        }
        var host = new ScriptHost(Assembly.Load("Zombimod"));
        host.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try { host.Do(line); }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.Error.WriteLine("[runner] can't read: " + line);
            }
        }
        host.Stop();
        return 0;
    }
}
