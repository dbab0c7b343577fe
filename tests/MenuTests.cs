/*
 * Drives the mod's menus through the test game and checks the results. Each test resets the game,
 * then sends control names, "wait N" pauses, "type text" keyboard input or an empty string for one
 * tick through TestGame.Do. OpenMenu and Select walk the LemonUI menu pool by row title before Do
 * acts on the highlighted row. The checks look at menu visibility, the text lines collected in
 * TestGame.Shown and the settings written to the JSON save. SavedFile rereads the save from disk,
 * so asserts see what was written and not only the data in memory. The last test starts a separate
 * runner process on a temporary save to check values read at start.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using GTA;
using Resurrection;
using Zombimod;
using LemonUI.Menus;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this constructor resets the shared static
    /// game state before each one; otherwise a test would see menus and data left behind by an
    /// earlier one.
    /// </summary>
    public MenuTests() => TestGame.Reset();
    [Fact]
    public void MenuKeyOpensTheMainMenuWhoseRowsOpenEachSubmenuAndCancelComesBack()
    {
        // The menu key opens the main menu, and selecting the first row puts the highlight at row
        // 0, so the loop can step down one row at a time.
        TestGame.OpenMenu();
        Assert.True(Menu.menu.Visible);
        TestGame.Select("Player appearance");

        string[] rows = { "Player appearance", "Quadcopter", "Vehicles", "Bodyguards", "Backpack", "Edit build", "Mod Settings" };
        for (int row = 0; row < rows.Length; row++)
        {
            // The row's submenu is read before accepting, so the checks target the menu that row
            // links to. The rows array must stay in the main menu's row order, since the index
            // pairs each row with its title.
            var submenu = ((NativeSubmenuItem)Menu.menu.Items[row]).Menu;
            TestGame.Do("FrontendAccept");
            Assert.True(submenu.Visible, rows[row]);
            Assert.False(Menu.menu.Visible, rows[row]);
            // A menu's title line is rendered into Shown as "--- title ---".
            Assert.Contains("--- " + rows[row] + " ---", TestGame.Shown);
            TestGame.Do("FrontendCancel");
            Assert.False(submenu.Visible, rows[row]);
            Assert.True(Menu.menu.Visible, rows[row]);
            // FrontendDown moves to the next row, which only lines up with rows[row + 1] while the
            // array keeps the menu's order.
            TestGame.Do("FrontendDown");
        }

        // Pressing the menu key again while the main menu is open closes every menu in the pool.
        TestGame.Do("F5");
        Assert.False(Menu.pool.AreAnyVisible);
    }

    /// <summary>
    /// The key must match the setting exactly: a plain F5 press does not open a menu set to a
    /// modified key (CTRL+F5) or to a longer name that starts the same way (F55).
    /// </summary>
    [Theory]
    [InlineData("F5", "F5", true)]
    [InlineData("F6", "F5", false)]
    [InlineData("CTRL+F5", "F5", false)]
    [InlineData("SHIFT+F5", "F5", false)]
    [InlineData("F55", "F5", false)]
    public void MenuKeySettingDecidesWhichKeyOpensTheMenu(string menuKey, string pressed, bool opens)
    {
        JsonDatas.ZombiModDatas.Settings.MenuKey = menuKey;
        TestGame.Do(pressed);
        Assert.Equal(opens, Menu.menu.Visible);
    }

    [Fact]
    public void EditBuildMovesAndRotatesAPlacedBuildWithItsChildren()
    {
        // PlaceBuild returns the placed craft; its Data holds the parent prop (the fence) and
        // child entries whose Position is an offset from that parent.
        var placed = TestGame.PlaceBuild("Door");
        var door = placed.Data.Children.Single(); // not KeepAttach: it stands free of the fence
        var start = placed.Data.Parent.Prop.Position;
        TestGame.OpenLastPlacedBuild();

        // Position X and Rotation Z, one step right each with the first multiplier (10).
        TestGame.Select("Position X");
        TestGame.Do("FrontendRight");
        TestGame.Select("Rotation Z");
        TestGame.Do("FrontendRight");

        var fence = placed.Data.Parent.Prop;
        // A precision of 3 decimals absorbs float rounding in the move of 10.
        Assert.Equal(start.X + 10, fence.Position.X, 3);
        // The placed record's stored position and rotation are kept in step with the parent prop.
        Assert.Equal(placed.Position, fence.Position);
        Assert.Equal(placed.Rotation, fence.Rotation);
        // The door is placed again at its stored offset in the fence's new frame while staying
        // unattached, so the edit code moves it rather than an attachment.
        Assert.Equal(fence.GetOffsetPosition(door.Position), door.Prop.Position);
        Assert.False(door.Prop.IsAttachedTo(fence));
    }

    [Theory]
    [InlineData("Workbench", true)]
    [InlineData("Campfire", false)]
    public void DismantleDeletesTheBuildAndRefundsItsRecipeExceptACampfire(string build, bool refunded)
    {
        var placed = TestGame.PlaceBuild(build);
        // The prop handles are collected before dismantling because the record is gone afterwards,
        // and Exists is then checked on each one.
        var props = placed.Data.Children.Select(c => c.Prop).Append(placed.Data.Parent.Prop).ToList();
        var items = JsonDatas.ZombiModDatas.Player.Backpack.Items;
        // Each recipe ingredient is zeroed first, so the refund shows exactly: an ingredient the
        // recipe needs 4 of ends at 4 for a Workbench and stays at 0 for a Campfire.
        foreach (var ingredient in placed.Data.Recipe) items[ingredient.Key].Count = 0;
        var editMenu = TestGame.OpenLastPlacedBuild();

        TestGame.Choose("Dismantle");

        Assert.All(props, prop => Assert.False(prop.Exists()));
        Assert.All(placed.Data.Recipe, ingredient => Assert.Equal(refunded ? ingredient.Value : 0, items[ingredient.Key].Count));
        Assert.DoesNotContain(placed, JsonDatas.ZombiModDatas.PlacedCrafts);
        // After dismantling, the edit menu closes, the list of placed builds shows instead, and
        // the row that linked to the deleted edit menu is removed.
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
        var player = Game.Player.Character;
        RandomPeds.ConfigureBodyguard(World.CreateRandomPed(player.Position + player.ForwardVector * 3), true);
        TestGame.Do("");
        // Last relies on the new bodyguard being appended at the end of the list.
        return RandomPeds.bodyguards.Last();
    }

    /// <summary>Opens main menu > Bodyguards > the bodyguard.</summary>
    static NativeMenu OpenBodyguard(BodyguardConfig bodyguard)
    {
        TestGame.OpenMenu("Bodyguards", bodyguard.Name);
        // BGMenus pairs each bodyguard with its menu; Single fails if the bodyguard has none or
        // more than one.
        return Menu.BGMenus.Single(bg => bg.Item1 == bodyguard).Item2;
    }

    [Fact]
    public void BodyguardMenuTogglesFollowingAndFighting()
    {
        var bodyguard = NewBodyguard();
        OpenBodyguard(bodyguard);
        // In Shown, ">" marks the highlighted row and ">>" ends a row that opens a submenu.
        Assert.Contains("> Bodyguard >>", TestGame.Shown);

        TestGame.Choose("Following State");
        Assert.False(bodyguard.FollowState);
        // With following off, the ped is given a stand-still task.
        Assert.Equal(ScriptTaskStatus.Performing, bodyguard.ped.GetScriptTaskStatus(ScriptTaskNameHash.StandStill));

        TestGame.Choose("Allow Fight");
        Assert.False(bodyguard.AllowFight);
        // With fighting off, BlockPermanentEvents is set on the ped.
        Assert.True(bodyguard.ped.BlockPermanentEvents);
        // Row titles carry the current state in brackets, and the highlight stays on the last row
        // chosen.
        Assert.Contains("  Following State (Follow Off)", TestGame.Shown);
        Assert.Contains("> Allow Fight (Weapon Off)", TestGame.Shown);
        // Both toggles reach the file on disk straight away, which SavedFile reads back.
        Assert.False(SavedFile().Bodyguards.Last().FollowState);
        Assert.False(SavedFile().Bodyguards.Last().AllowFight);
    }

    [Fact]
    public void RenamingABodyguardTakesTheOnScreenKeyboardText()
    {
        var bodyguard = NewBodyguard();
        OpenBodyguard(bodyguard);

        TestGame.Select("Rename");
        // "type" fills the on-screen keyboard, FrontendAccept confirms it, and the empty tick lets
        // the rename be applied.
        TestGame.Do("type Alice", "FrontendAccept", "");

        Assert.Equal("Alice", bodyguard.Name);
        Assert.Equal("Alice", bodyguard.ped.AttachedBlip.Name);
        // The new name goes to three places: the config, the ped's blip and the row in the
        // bodyguard list.
        Assert.Equal("Alice", Menu._bodyguards.SelectedItem.Title);
    }

    [Fact]
    public void ReleasingABodyguardDropsItAndGoesBackToTheList()
    {
        var bodyguard = NewBodyguard();
        var bgMenu = OpenBodyguard(bodyguard);

        TestGame.Choose("Release");

        Assert.DoesNotContain(bodyguard, RandomPeds.bodyguards);
        // Release hands the ped back to the survivor relationship group and takes it out of the
        // player's group and out of the bodyguard list.
        Assert.Equal(RelationShips.SurvivorGroup, bodyguard.ped.RelationshipGroup);
        Assert.False(bodyguard.ped.IsInGroup);
        // Only the list is shown: the released bodyguard's own menu is closed.
        Assert.Equal(new[] { Menu._bodyguards }, Menu.pool.Where(m => m.Visible));
        Assert.DoesNotContain(Menu._bodyguards.Items, row => ((NativeSubmenuItem)row).Menu == bgMenu);
    }

    /// <summary>
    /// Deserializes the save at jsonPath, so asserts compare against what was written rather than
    /// the in-memory ZombiModDatas.
    /// </summary>
    static JsonDatas SavedFile() => Newtonsoft.Json.JsonConvert.DeserializeObject<JsonDatas>(System.IO.File.ReadAllText(JsonDatas.jsonPath));

    /// <summary>Opens main menu > Mod Settings and selects the row.</summary>
    static void OpenModSettingsAt(int row)
    {
        TestGame.OpenMenu("Mod Settings");
        // The row is selected by the title read from the menu itself, so the InlineData row
        // indexes below depend on the Mod Settings row order.
        TestGame.Select(Menu._misc.Items[row].Title);
    }

    /// <summary>
    /// Each row index is paired with the Settings property it edits and with two inputs that change
    /// it and then restore it: checkbox rows are accepted twice, and list rows step one way and
    /// back.
    /// </summary>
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
        // Reflection reads the named property both from the settings in play and from the save
        // reread from disk.
        var property = typeof(Z_Settings.Settings).GetProperty(setting);
        object Saved() => property.GetValue(SavedFile().Settings);
        object before = property.GetValue(JsonDatas.ZombiModDatas.Settings);
        OpenModSettingsAt(row);

        TestGame.Do(change);
        Assert.NotEqual(before, Saved());
        // The change must reach disk straight away and match the value in memory.
        Assert.Equal(property.GetValue(JsonDatas.ZombiModDatas.Settings), Saved());

        TestGame.Do(undo);
        // Undoing restores the saved value, which also shows that the two inputs move the value by
        // the same amount.
        Assert.Equal(before, Saved());
    }

    [Fact]
    public void EnableModOffRemovesTheZombies()
    {
        // The wait lets the zombie spawner fill the area, so there is something to remove.
        TestGame.Do("wait 500");
        // The peds are collected first because turning the mod off empties the zombies list.
        var zombies = Zombies.zombies.Select(z => z.ped).ToList();
        Assert.NotEmpty(zombies);
        // Row 0 is the mod's on/off checkbox.
        OpenModSettingsAt(0);

        TestGame.Do("FrontendAccept");
        Assert.False(SavedFile().Settings.EnableZombies);
        Assert.False(Zombies.IsZombiesEnabled);
        Assert.Empty(Zombies.zombies);
        Assert.All(zombies, ped => Assert.False(ped.Exists()));
        TestGame.Do("FrontendAccept");
        // Accepting a second time turns zombies back on.
        Assert.True(Zombies.IsZombiesEnabled);
    }

    [Fact]
    public void ReloadFromJsonTakesTheSavedBackpackBack()
    {
        var wood = JsonDatas.ZombiModDatas.Player.Backpack.Items["Wood"];
        int saved = wood.Count;
        // Wood is set to a value unlike the saved one, 1 if the save holds 0 and 0 otherwise, so
        // the reload is visible.
        wood.Count = saved == 0 ? 1 : 0;
        // Row 14 is the reload-from-JSON row.
        OpenModSettingsAt(14);

        TestGame.Do("FrontendAccept");
        Assert.Equal(saved, JsonDatas.ZombiModDatas.Player.Backpack.Items["Wood"].Count);

        // An empty save file reloads nothing, and the data in play stays.
        var inPlay = JsonDatas.ZombiModDatas;
        File.WriteAllText(JsonDatas.jsonPath, "");
        TestGame.Do("FrontendAccept");
        // Same checks object identity: ZombiModDatas must remain the very object in play, not a
        // reloaded copy.
        Assert.Same(inPlay, JsonDatas.ZombiModDatas);
    }

    [Fact]
    public void HelpTextOffsetsShowTheirSavedValueAfterARestart()
    {
        // A restart: the runner starts the game again, in a folder whose save holds offsets 0.15 and 0.35.
        string bin = System.AppDomain.CurrentDomain.BaseDirectory;
        // A unique temporary folder keeps runs from sharing a save; the save is written under its
        // scripts folder, where the runner looks for it.
        string dir = Path.Combine(Path.GetTempPath(), "zombimod-restart-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "scripts"));
        // The built default save is copied and only the two offsets are changed, so every other
        // setting stays valid.
        var save = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(bin, "scripts", "Zombimod.json")));
        save["Settings"]["HelpMessageOffsetX"] = 0.15;
        save["Settings"]["HelpMessageOffsetY"] = 0.35;
        File.WriteAllText(Path.Combine(dir, "scripts", "Zombimod.json"), save.ToString());
        // Runner.exe is started under mono with standard input and output redirected, so keys go
        // in as lines and the printed screen text comes back.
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
            // Closing input tells the runner no more keys are coming. Reading the output to the
            // end before WaitForExit keeps a full output pipe from blocking both processes.
            runner.StandardInput.Close();
            shown = runner.StandardOutput.ReadToEnd();
            runner.WaitForExit();
        }

        // List rows print their value as "< value >", and here the values must come from the save
        // read at start.
        Assert.Contains("  Help Text Offset X < 0.15 >", shown);
        Assert.Contains("  Help Text Offset Y < 0.35 >", shown);
    }
}
