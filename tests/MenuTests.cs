using System.Diagnostics;
using System.IO;
using System.Linq;
using GTA;
using Resurrection;
using Zombimod;
using LemonUI.Menus;
using Xunit;

/// <summary>Moves through the shown menus with the frontend controls, as the player does.</summary>
public static class MenuNav
{
    /// <summary>
    /// Lets the game finish starting (PlayerJson swaps the player ped for the saved outfit's model
    /// and restores its health a few frames in), then closes every menu.
    /// </summary>
    public static void Ready()
    {
        TestGame.Do("");
        for (int i = 0; i < 100 && PlayerJson.ChangeState != PlayerJson.ChangeModelState.None; i++) TestGame.Do("");
        TestGame.CloseMenus();
    }

    /// <summary>Closes every menu and opens the main menu with the menu key.</summary>
    public static void OpenMain()
    {
        Ready();
        TestGame.Do("F5");
    }

    /// <summary>Moves the shown menu's selection down to the row (menus keep their selection between showings).</summary>
    public static void MoveTo(NativeMenu shown, int row)
    {
        int moves = (row - shown.SelectedIndex + shown.Items.Count) % shown.Items.Count;
        for (int i = 0; i < moves; i++) TestGame.Do("FrontendDown");
    }

    /// <summary>Selects the row of the shown menu and accepts it.</summary>
    public static void Open(NativeMenu shown, int row)
    {
        MoveTo(shown, row);
        TestGame.Do("FrontendAccept");
    }

    /// <summary>Opens main menu > Backpack > the given row (0 Ressources, 1 Items, 2 Craft, 3 Offset).</summary>
    public static void OpenBackpack(int row)
    {
        OpenMain();
        Open(Menu.menu, 4);
        Open(Menu._backpack, row);
    }

    /// <summary>The build's row in Backpack > Craft: the SourceType-2 items in save order.</summary>
    public static int CraftRow(string build) =>
        JsonDatas.ZombiModDatas.Player.Backpack.Items.Where(i => i.Value.SourceType == 2).Select(i => i.Key).ToList().IndexOf(build);

    /// <summary>Places one build as the player does: Backpack > Craft, select it (a preview follows the camera), Context.</summary>
    public static PlacedCraftData PlaceBuild(string build)
    {
        JsonDatas.ZombiModDatas.Player.Backpack.Items[build].Count = 1;
        OpenBackpack(2);
        MoveTo(Menu.CraftMenu, CraftRow(build));
        TestGame.Do("", "Context");
        TestGame.CloseMenus();
        return JsonDatas.ZombiModDatas.PlacedCrafts.Last();
    }

    /// <summary>Opens main menu > Edit build > the last placed build.</summary>
    public static NativeMenu OpenLastPlacedBuild()
    {
        OpenMain();
        Open(Menu.menu, 5);
        Open(Menu.PlacedCraftMenu, Menu.PlacedCraftMenu.Items.Count - 1);
        return ((NativeSubmenuItem)Menu.PlacedCraftMenu.SelectedItem).Menu;
    }

    /// <summary>Removes a placed build left by a test: its props and its saved entry.</summary>
    public static void RemoveBuild(PlacedCraftData placed)
    {
        placed.Data.Parent.Prop?.Delete();
        foreach (var child in placed.Data.Children) child.Prop?.Delete();
        JsonDatas.ZombiModDatas.PlacedCrafts.Remove(placed);
        JsonDatas.SaveJson();
    }
}

public class MenuTests
{

    [Fact]
    public void MenuKeyOpensTheMainMenuWhoseRowsOpenEachSubmenuAndCancelComesBack()
    {
        MenuNav.OpenMain();
        Assert.True(Menu.menu.Visible);
        MenuNav.MoveTo(Menu.menu, 0);

        string[] rows = { "Player appearance", "Quadcopter", "Vehicles", "Bodyguards", "Backpack", "Edit build", "Mod Settings" };
        for (int row = 0; row < rows.Length; row++)
        {
            var submenu = ((NativeSubmenuItem)Menu.menu.Items[row]).Menu;
            TestGame.Do("FrontendAccept");
            Assert.True(submenu.Visible, rows[row]);
            Assert.False(Menu.menu.Visible, rows[row]);
            Assert.Contains("--- " + rows[row] + " ---", TestGame.Shown);
            TestGame.Do("FrontendCancel");
            Assert.False(submenu.Visible, rows[row]);
            Assert.True(Menu.menu.Visible, rows[row]);
            TestGame.Do("FrontendDown");
        }

        TestGame.Do("F5");
        Assert.False(Menu.pool.AreAnyVisible);
    }

    [Theory]
    [InlineData("F5", "F5", true)]
    [InlineData("F6", "F5", false)]
    [InlineData("CTRL+F5", "F5", false)]
    [InlineData("SHIFT+F5", "F5", false)]
    [InlineData("F55", "F5", false)]
    public void MenuKeySettingDecidesWhichKeyOpensTheMenu(string menuKey, string pressed, bool opens)
    {
        MenuNav.Ready();
        var settings = JsonDatas.ZombiModDatas.Settings;
        string saved = settings.MenuKey;
        try
        {
            settings.MenuKey = menuKey;
            TestGame.Do(pressed);
            Assert.Equal(opens, Menu.menu.Visible);
        }
        finally
        {
            settings.MenuKey = saved;
            TestGame.CloseMenus();
        }
    }

    [Fact]
    public void EditBuildMovesAndRotatesAPlacedBuildWithItsChildren()
    {
        var placed = MenuNav.PlaceBuild("Door");
        try
        {
            var door = placed.Data.Children.Single(); // not KeepAttach: it stands free of the fence
            var start = placed.Data.Parent.Prop.Position;
            var editMenu = MenuNav.OpenLastPlacedBuild();

            // Position X and Rotation Z, one step right each with the first multiplier (10).
            MenuNav.MoveTo(editMenu, 1);
            TestGame.Do("FrontendRight");
            MenuNav.MoveTo(editMenu, 6);
            TestGame.Do("FrontendRight");

            var fence = placed.Data.Parent.Prop;
            Assert.Equal(start.X + 10, fence.Position.X, 3);
            Assert.Equal(placed.Position, fence.Position);
            Assert.Equal(placed.Rotation, fence.Rotation);
            Assert.Equal(fence.GetOffsetPosition(door.Position), door.Prop.Position);
            Assert.False(door.Prop.IsAttachedTo(fence));
        }
        finally
        {
            TestGame.CloseMenus();
            MenuNav.RemoveBuild(placed);
        }
    }

    [Theory]
    [InlineData("Workbench", true)]
    [InlineData("Campfire", false)]
    public void DismantleDeletesTheBuildAndRefundsItsRecipeExceptACampfire(string build, bool refunded)
    {
        var placed = MenuNav.PlaceBuild(build);
        var props = placed.Data.Children.Select(c => c.Prop).Append(placed.Data.Parent.Prop).ToList();
        var items = JsonDatas.ZombiModDatas.Player.Backpack.Items;
        foreach (var ingredient in placed.Data.Recipe) items[ingredient.Key].Count = 0;
        var editMenu = MenuNav.OpenLastPlacedBuild();

        MenuNav.Open(editMenu, 7);

        Assert.All(props, prop => Assert.False(prop.Exists()));
        Assert.All(placed.Data.Recipe, ingredient => Assert.Equal(refunded ? ingredient.Value : 0, items[ingredient.Key].Count));
        Assert.DoesNotContain(placed, JsonDatas.ZombiModDatas.PlacedCrafts);
        Assert.False(editMenu.Visible);
        Assert.True(Menu.PlacedCraftMenu.Visible);
        Assert.DoesNotContain(Menu.PlacedCraftMenu.Items, row => ((NativeSubmenuItem)row).Menu == editMenu);
    }

    /// <summary>
    /// A survivor turned bodyguard through RandomPeds' own method (recruiting a survivor in the
    /// world is RandomPeds' path); RandomPeds' next tick tracks it and gives it its blip.
    /// </summary>
    static BodyguardConfig NewBodyguard()
    {
        MenuNav.Ready();
        var player = Game.Player.Character;
        RandomPeds.ConfigureBodyguard(World.CreateRandomPed(player.Position + player.ForwardVector * 3), true);
        TestGame.Do("");
        return RandomPeds.bodyguards.Last();
    }

    /// <summary>Opens main menu > Bodyguards > the bodyguard.</summary>
    static NativeMenu OpenBodyguard(BodyguardConfig bodyguard)
    {
        MenuNav.OpenMain();
        MenuNav.Open(Menu.menu, 3);
        MenuNav.Open(Menu._bodyguards, RandomPeds.bodyguards.IndexOf(bodyguard));
        return Menu.BGMenus.Single(bg => bg.Item1 == bodyguard).Item2;
    }

    static void Dismiss(BodyguardConfig bodyguard)
    {
        TestGame.CloseMenus();
        RandomPeds.RemoveFromRandomPeds(bodyguard.ped);
        RandomPeds.bodyguards.Remove(bodyguard);
        bodyguard.ped.Delete();
        JsonDatas.SaveJson();
    }

    [Fact]
    public void BodyguardMenuTogglesFollowingAndFighting()
    {
        var bodyguard = NewBodyguard();
        try
        {
            var bgMenu = OpenBodyguard(bodyguard);
            Assert.Contains("> Bodyguard >>", TestGame.Shown);

            MenuNav.Open(bgMenu, 1); // Following State
            Assert.False(bodyguard.FollowState);
            Assert.Equal(ScriptTaskStatus.Performing, bodyguard.ped.GetScriptTaskStatus(ScriptTaskNameHash.StandStill));

            MenuNav.Open(bgMenu, 2); // Allow Fight
            Assert.False(bodyguard.AllowFight);
            Assert.True(bodyguard.ped.BlockPermanentEvents);
            Assert.Contains("  Following State (Follow Off)", TestGame.Shown);
            Assert.Contains("> Allow Fight (Weapon Off)", TestGame.Shown);
            var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonDatas>(System.IO.File.ReadAllText(JsonDatas.jsonPath));
            Assert.False(saved.Bodyguards.Last().FollowState);
            Assert.False(saved.Bodyguards.Last().AllowFight);
        }
        finally
        {
            Dismiss(bodyguard);
        }
    }

    [Fact]
    public void RenamingABodyguardTakesTheOnScreenKeyboardText()
    {
        var bodyguard = NewBodyguard();
        try
        {
            var bgMenu = OpenBodyguard(bodyguard);

            MenuNav.MoveTo(bgMenu, 0);
            TestGame.Do("type Alice", "FrontendAccept", "");

            Assert.Equal("Alice", bodyguard.Name);
            Assert.Equal("Alice", bodyguard.ped.AttachedBlip.Name);
            Assert.Equal("Alice", Menu._bodyguards.SelectedItem.Title);
        }
        finally
        {
            Dismiss(bodyguard);
        }
    }

    [Fact]
    public void ReleasingABodyguardDropsItAndGoesBackToTheList()
    {
        var bodyguard = NewBodyguard();
        var bgMenu = OpenBodyguard(bodyguard);

        MenuNav.Open(bgMenu, 3);

        Assert.DoesNotContain(bodyguard, RandomPeds.bodyguards);
        Assert.Equal(RelationShips.SurvivorGroup, bodyguard.ped.RelationshipGroup);
        Assert.False(bodyguard.ped.IsInGroup);
        // Only the list is shown: the released bodyguard's own menu is closed.
        Assert.Equal(new[] { Menu._bodyguards }, Menu.pool.Where(m => m.Visible));
        Assert.DoesNotContain(Menu._bodyguards.Items, row => ((NativeSubmenuItem)row).Menu == bgMenu);
        TestGame.CloseMenus();
        bodyguard.ped.Delete();
    }

    static JsonDatas SavedFile() => Newtonsoft.Json.JsonConvert.DeserializeObject<JsonDatas>(System.IO.File.ReadAllText(JsonDatas.jsonPath));

    /// <summary>Opens main menu > Mod Settings and selects the row.</summary>
    static void OpenModSettingsAt(int row)
    {
        MenuNav.OpenMain();
        MenuNav.Open(Menu.menu, 6);
        MenuNav.MoveTo(Menu._misc, row);
    }

    [Theory]
    [InlineData(1, "EnableZombiesBlips", "FrontendAccept", "FrontendAccept")]
    [InlineData(2, "ZombieDensity", "FrontendRight", "FrontendLeft")]
    [InlineData(3, "ZombieDensityMultiplier", "FrontendLeft", "FrontendRight")]
    [InlineData(4, "EnableRandomSurvivors", "FrontendAccept", "FrontendAccept")]
    [InlineData(5, "EnableRandomAnimals", "FrontendAccept", "FrontendAccept")]
    [InlineData(6, "EnableHungerThirst", "FrontendAccept", "FrontendAccept")]
    [InlineData(7, "EnableStamina", "FrontendAccept", "FrontendAccept")]
    [InlineData(8, "EnableFuelSystem", "FrontendAccept", "FrontendAccept")]
    [InlineData(9, "ConsumptionMultiplier", "FrontendRight", "FrontendLeft")]
    [InlineData(10, "RefuelSpeed", "FrontendRight", "FrontendLeft")]
    [InlineData(11, "EnableWeaponsDurabilities", "FrontendAccept", "FrontendAccept")]
    [InlineData(12, "HelpMessageOffsetX", "FrontendRight", "FrontendLeft")]
    [InlineData(13, "HelpMessageOffsetY", "FrontendRight", "FrontendLeft")]
    public void EachModSettingsRowSavesItsSetting(int row, string setting, string change, string undo)
    {
        var property = typeof(Z_Settings.Settings).GetProperty(setting);
        object Saved() => property.GetValue(SavedFile().Settings);
        object before = property.GetValue(JsonDatas.ZombiModDatas.Settings);
        OpenModSettingsAt(row);

        TestGame.Do(change);
        Assert.NotEqual(before, Saved());
        Assert.Equal(property.GetValue(JsonDatas.ZombiModDatas.Settings), Saved());

        TestGame.Do(undo);
        Assert.Equal(before, Saved());
        TestGame.CloseMenus();
    }

    [Fact]
    public void EnableModOffRemovesTheZombies()
    {
        MenuNav.Ready();
        TestGame.Do("wait 500");
        var zombies = Zombies.zombies.Select(z => z.ped).ToList();
        Assert.NotEmpty(zombies);
        OpenModSettingsAt(0);

        TestGame.Do("FrontendAccept");
        try
        {
            Assert.False(SavedFile().Settings.EnableZombies);
            Assert.False(Zombies.IsZombiesEnabled);
            Assert.Empty(Zombies.zombies);
            Assert.All(zombies, ped => Assert.False(ped.Exists()));
        }
        finally
        {
            TestGame.Do("FrontendAccept");
            TestGame.CloseMenus();
        }
        Assert.True(Zombies.IsZombiesEnabled);
    }

    [Fact]
    public void ReloadFromJsonTakesTheSavedBackpackBack()
    {
        MenuNav.Ready();
        JsonDatas.SaveJson();
        var loaded = JsonDatas.ZombiModDatas;
        int saved = loaded.Player.Backpack.Items["Wood"].Count;
        loaded.Player.Backpack.Items["Wood"].Count = saved == 0 ? 1 : 0;
        OpenModSettingsAt(14);

        TestGame.Do("FrontendAccept");
        try
        {
            Assert.Equal(saved, JsonDatas.ZombiModDatas.Player.Backpack.Items["Wood"].Count);
        }
        finally
        {
            // Other scripts keep references into the data loaded at start (the current outfit...).
            TestGame.CloseMenus();
            loaded.Player.Backpack.Items["Wood"].Count = saved;
            JsonDatas.ZombiModDatas = loaded;
            JsonDatas.SaveJson();
        }
    }

    [Fact]
    public void HelpTextOffsetsShowTheirSavedValueAfterARestart()
    {
        // A restart: the runner starts the game again, in a folder whose save holds offsets 0.15 and 0.35.
        string bin = System.AppDomain.CurrentDomain.BaseDirectory;
        string dir = Path.Combine(Path.GetTempPath(), "zombimod-restart-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "scripts"));
        var save = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(bin, "scripts", "Zombimod.json")));
        save["Settings"]["HelpMessageOffsetX"] = 0.15;
        save["Settings"]["HelpMessageOffsetY"] = 0.35;
        File.WriteAllText(Path.Combine(dir, "scripts", "Zombimod.json"), save.ToString());
        var start = new ProcessStartInfo("mono", Path.Combine(bin, "Runner.exe"))
        {
            WorkingDirectory = dir,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };

        string shown;
        using (var runner = Process.Start(start))
        {
            // Main menu, up to its last row (Mod Settings), open it.
            runner.StandardInput.Write("F5\nFrontendUp\nFrontendAccept\n");
            runner.StandardInput.Close();
            shown = runner.StandardOutput.ReadToEnd();
            runner.WaitForExit();
        }

        Assert.Contains("  Help Text Offset X < 0.15 >", shown);
        Assert.Contains("  Help Text Offset Y < 0.35 >", shown);
    }
}
