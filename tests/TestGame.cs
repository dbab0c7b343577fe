using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using Newtonsoft.Json;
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
    private static JsonDatas Loaded;
    /// <summary>The settings the Mod Settings rows show, in row order.</summary>
    public static readonly string[] SettingRows = { "EnableZombies", "EnableZombiesBlips", "ZombieDensity", "ZombieDensityMultiplier",
        "EnableRandomSurvivors", "EnableRandomAnimals", "EnableHungerThirst", "EnableStamina", "EnableFuelSystem",
        "ConsumptionMultiplier", "RefuelSpeed", "EnableWeaponsDurabilities", "HelpMessageOffsetX", "HelpMessageOffsetY" };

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
                Loaded = JsonDatas.ZombiModDatas;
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

    /// <summary>The menu shown now.</summary>
    public static LemonUI.Menus.NativeMenu ShownMenu => Menu.pool.Single(m => m.Visible);

    /// <summary>Moves the shown menu's selection down to the row with that title (menus keep their selection between showings).</summary>
    public static void Select(string row)
    {
        var menu = ShownMenu;
        for (int i = 0; i < menu.Items.Count && menu.SelectedItem?.Title != row; i++) Do("FrontendDown");
        Assert.Equal(row, menu.SelectedItem?.Title);
    }

    /// <summary>Selects and accepts each row in turn, in the menu shown at that step.</summary>
    public static void Choose(params string[] rows)
    {
        foreach (var row in rows)
        {
            Select(row);
            Do("FrontendAccept");
        }
    }

    /// <summary>Closes every menu, opens the main menu with the menu key and chooses the rows.</summary>
    public static void OpenMenu(params string[] rows)
    {
        CloseMenus();
        Do("F5");
        Choose(rows);
    }

    /// <summary>Places one build as the player does: Backpack > Craft, select it (a preview follows the camera), Context.</summary>
    public static Zombimod.PlacedCraftData PlaceBuild(string build)
    {
        JsonDatas.ZombiModDatas.Player.Backpack.Items[build].Count = 1;
        OpenMenu("Backpack", "Craft");
        Select(build);
        Do("", "Context");
        CloseMenus();
        return JsonDatas.ZombiModDatas.PlacedCrafts.Last();
    }

    /// <summary>Opens main menu > Edit build > the last placed build, and gives its menu.</summary>
    public static LemonUI.Menus.NativeMenu OpenLastPlacedBuild()
    {
        OpenMenu("Edit build");
        while (Menu.PlacedCraftMenu.SelectedIndex != Menu.PlacedCraftMenu.Items.Count - 1) Do("FrontendDown");
        Do("FrontendAccept");
        return ShownMenu;
    }

    /// <summary>
    /// The start state every test begins from: the start-up model swap done, no menu shown, the data
    /// loaded at start with the shipped settings (as the Mod Settings rows show them), backpack and
    /// needs, the player on foot at the saved place with full health and no weapon, and no other
    /// ped, vehicle, placed build or drone in the world.
    /// </summary>
    public static void Reset()
    {
        WaitForOutfitChange();
        CloseMenus();
        Do("MoveUpOnly"); // a move key ends any use of a build, loot or repair still going on
        JsonDatas.ZombiModDatas = Loaded;
        var shipped = JsonConvert.DeserializeObject<JsonDatas>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts", "Zombimod.json")));
        var settings = Loaded.Settings;
        foreach (var p in typeof(Z_Settings.Settings).GetProperties().Where(p => p.CanWrite && !p.PropertyType.IsGenericType))
            p.SetValue(settings, p.GetValue(shipped.Settings));
        for (int row = 0; row < SettingRows.Length; row++)
        {
            object value = typeof(Z_Settings.Settings).GetProperty(SettingRows[row]).GetValue(settings);
            var item = Menu._misc.Items[row];
            if (item is LemonUI.Menus.NativeCheckboxItem box) box.Checked = (bool)value;
            else item.GetType().GetProperty("SelectedItem").SetValue(item, value);
        }
        var backpack = Loaded.Player.Backpack;
        backpack.Level = 0;
        foreach (var item in shipped.Player.Backpack.Items) backpack.Items[item.Key].Count = item.Value.Count;
        Abilities.Hunger.Value = Abilities.Thirst.Value = Abilities.Stamina.Value = 100;
        Abilities.ReplaceBars();
        // The needs' clocks (drain, regain, damage, autosave) all due, whatever tests ran before.
        var abilities = Host.Scripts.OfType<Abilities>().Single();
        foreach (var clock in typeof(Abilities).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Where(f => f.Name.StartsWith("Last")))
            clock.SetValue(abilities, Game.GameTime - 100000);
        // and PlayerJson's 30 s autosave and RandomPeds' spawn clocks start again, as at a start, so
        // no save comes between a test's changes and its reads and no spawn comes before its time.
        Host.Scripts.OfType<PlayerJson>().Single().LastSaveTime = Game.GameTime;
        var randomPeds = Host.Scripts.OfType<RandomPeds>().Single();
        foreach (var clock in typeof(RandomPeds).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Where(f => f.Name.EndsWith("SpawnTime")))
            clock.SetValue(randomPeds, Game.GameTime);
        if (Loaded.Quadcopter != null)
        {
            Menu.ControlQuadcopter.Checked = Menu.EquipedQuadcopter.Checked = false;
            Loaded.Quadcopter.Prop?.Delete();
            Loaded.Quadcopter = null;
        }

        var player = Game.Player.Character;
        LeaveVehicle();
        player.IsPositionFrozen = player.IsInvincible = player.IsJumping = player.IsSprinting = false;
        player.Velocity = Vector3.Zero;
        // The one outfit of a first start, worn again as after an outfit change.
        Loaded.Player.Outfits.Clear();
        Loaded.Player.Outfits.Add("Default Outfit", new DracarysModHelper.Outfit { Model = "0x9B22DBAF" });
        Loaded.Player.CurrentOutfitName = "Default Outfit";
        PlayerJson.ChangeState = PlayerJson.ChangeModelState.Changing;
        WaitForOutfitChange();
        player = Game.Player.Character;
        var pos = shipped.Player.Position;
        player.Position = new Vector3(pos.X, pos.Y, pos.Z - 1);
        player.Heading = shipped.Player.Heading;
        player.Health = player.MaxHealth;
        player.Armor = 0;
        player.Weapons.RemoveAll();
        Loaded.Weapons = shipped.Weapons;

        foreach (var ped in World.GetAllPeds().Where(p => p != player)) ped.Delete();
        foreach (var vehicle in World.GetAllVehicles()) vehicle.Delete();
        RandomPeds.randomPeds.Clear();
        RandomPeds.bodyguards.Clear();
        Zombies.zombies.Clear();
        VehiclesJson.JsonVehicles.Clear();
        VehiclesJson.InitMenu();
        foreach (var placed in Loaded.PlacedCrafts)
            foreach (var prop in placed.Data.Children.Select(c => c.Prop).Append(placed.Data.Parent.Prop)) prop?.Delete();
        Loaded.PlacedCrafts.Clear();
        JsonDatas.SaveJson();
        Do("");
    }

    /// <summary>The player gets out of the vehicle, if in one.</summary>
    public static void LeaveVehicle()
    {
        if (!Game.Player.Character.IsInVehicle()) return;
        Game.Player.Character.IsExitingVehicle = true; // as the game sets it when the player gets out
        Do("", "");
    }

    /// <summary>Lets PlayerJson finish swapping the player ped for the outfit's model (a few frames).</summary>
    static void WaitForOutfitChange()
    {
        Do("");
        for (int i = 0; i < 100 && PlayerJson.ChangeState != PlayerJson.ChangeModelState.None; i++) Do("");
    }
}
