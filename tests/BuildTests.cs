/*
 * xUnit tests that drive the mod's placed builds through TestGame's one shared game. They cover
 * the door, gate, campfire, tent, storage, workbench, quadcopter table and gunsmith bench. Each
 * test starts from TestGame.Reset and adds entries to JsonDatas.ZombiModDatas.PlacedCrafts. It
 * then clears ItemsFunctionnality.init so the next tick rebuilds them, and plays input lines and
 * menu rows. Last, it checks the props, backpack counts and saved data. Save, Place, Use,
 * SetCounts and Count all read and write the same static save data, so Save must run before init
 * is cleared and the tick that reloads.
 */
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using Newtonsoft.Json;
using Xunit;
using Zombimod;

public class BuildTests
{
    /// <summary>
    /// Read again on every use, because Reset swaps the player ped during its outfit change and a
    /// Ped kept from before would be stale.
    /// </summary>
    static Ped Player => Game.Player.Character;
    /// <summary>
    /// The live backpack dictionary of the loaded save, not a copy, so writes here change what the
    /// scripts see.
    /// </summary>
    static Dictionary<string, BackpackItemData> Items => JsonDatas.ZombiModDatas.Player.Backpack.Items;
    /// <summary>
    /// Single throws unless the host runs exactly one ItemsFunctionnality script.
    /// </summary>
    static ItemsFunctionnality Builds => TestGame.Host.Scripts.OfType<ItemsFunctionnality>().Single();

    /// <summary>
    /// xUnit makes a new instance for each test, so every test, including each Theory row, begins
    /// from Reset.
    /// </summary>
    public BuildTests() => TestGame.Reset();

    /// <summary>
    /// Adds a build to PlacedCrafts the way the save holds it (a copy of its backpack entry, no
    /// props), away from everything else.
    /// </summary>
    static PlacedCraftData Save(string name, CraftType type)
    {
        // The serialize/deserialize round trip gives Data its own objects, so a test can empty a
        // PropName on the placed build without touching the backpack entry. The far-off position
        // keeps the build away from the player's start and from anything else.
        var place = new PlacedCraftData
        {
            Name = name,
            Type = type,
            Data = JsonConvert.DeserializeObject<BackpackItemData>(JsonConvert.SerializeObject(Items[name])),
            Position = new Vector3(3000f, 3000f, 0f),
        };
        // Only the save data changes here; nothing appears in the world until a reload tick runs.
        JsonDatas.ZombiModDatas.PlacedCrafts.Add(place);
        return place;
    }

    /// <summary>
    /// Saves a build, then loads the scripts' state again as a script reload does: the next tick
    /// rebuilds the saved builds.
    /// </summary>
    static PlacedCraftData Place(string name, CraftType type)
    {
        TestGame.Do("wait 1000");
        var place = Save(name, type);
        // Clearing init before the empty tick makes that tick load again and so build props for
        // the entry Save just added.
        ItemsFunctionnality.init = false;
        TestGame.Do("");
        return place;
    }

    /// <summary>Stands by the build, presses Context and lets the walk to it end.</summary>
    static void Use(PlacedCraftData place, Vector3 offset)
    {
        // The offset puts the player where the build's prompt appears. The empty line gives a tick
        // to notice the player before Context is pressed.
        Player.Position = place.Position + offset;
        TestGame.Do("", "Context", "wait 300");
    }

    static void SetCounts(int count, params string[] keys)
    {
        // Zeroing every entry first means only the listed keys hold items. For example,
        // SetCounts(3, "Metal") leaves Metal at 3 and all else at 0.
        foreach (var key in Items.Keys) Items[key].Count = 0;
        foreach (var key in keys) Items[key].Count = count;
    }

    /// <summary>
    /// Throws KeyNotFoundException for a name with no backpack entry.
    /// </summary>
    static int Count(string key) => Items[key].Count;

    [Fact]
    public void PlacedBuildsAreRebuiltAsPropsAndTheBackpackIsWorn()
    {
        var place = Place("Workbench", CraftType.Workbench);
        Prop bench = place.Data.Parent.Prop;
        Assert.Equal(new Model("prop_tool_bench02"), bench.Model);
        Assert.Equal(place.Position, bench.Position);
        Assert.True(bench.IsPositionFrozen);
        Prop toolbox = place.Data.Children[0].Prop;
        Assert.True(toolbox.IsAttachedTo(bench));
        // The toolbox child sits 0.5 m along x and 0.9 m up from the bench's saved position.
        Assert.Equal(place.Position + new Vector3(0.5f, 0f, 0.9f), toolbox.Position);
        Assert.True(ItemsFunctionnality.CurrentBP.IsAttachedTo(Player));
        // The worn backpack's model name ends in the backpack level, prop_zombimod_bp_0 after
        // Reset.
        Assert.Equal(new Model("prop_zombimod_bp_" + JsonDatas.ZombiModDatas.Player.Backpack.Level), ItemsFunctionnality.CurrentBP.Model);
        // When the game takes the backpack off the player, the next tick puts it back on.
        ItemsFunctionnality.CurrentBP.Detach();
        TestGame.Do("");
        Assert.True(ItemsFunctionnality.CurrentBP.IsAttachedTo(Player));

        // Loading again replaces the props left in the world instead of adding more.
        ItemsFunctionnality.init = false;
        TestGame.Do("");
        Assert.False(bench.Exists());
        Assert.False(toolbox.Exists());
        // Exactly one bench model may stand at the saved position after the second load.
        Assert.Single(World.GetAllProps(bench.Model), p => p.Position == place.Position);
    }

    [Fact]
    public void TheDoorOpensNearbyAndClosesWhenThePlayerLeaves()
    {
        var place = Place("Door", CraftType.Door);
        Prop leaf = place.Data.Children[0].Prop;
        // One metre in front of the door the leaf is unfrozen so it can swing.
        Player.Position = place.Position + new Vector3(0f, -1f, 0f);
        TestGame.Do("");
        Assert.False(leaf.IsPositionFrozen);

        // The leaf is turned 80° as if pushed open. Moving 5 m away must freeze it again, back at
        // its frame's rotation.
        leaf.Rotation = new Vector3(0f, 0f, 80f);
        Player.Position = place.Position + new Vector3(0f, -5f, 0f);
        TestGame.Do("");
        Assert.True(leaf.IsPositionFrozen);
        Assert.Equal(place.Data.Parent.Prop.Rotation, leaf.Rotation);

        // A door whose leaf model is missing stands without it, near and away.
        Save("Door", CraftType.Door).Data.Children[0].PropName = "";
        ItemsFunctionnality.init = false;
        // Do fails on any script error, so this part passes only if loading and standing near the
        // door without a leaf raise none.
        TestGame.Do("", "");
        Player.Position = place.Position + new Vector3(0f, -1f, 0f);
        TestGame.Do("");
    }

    [Fact]
    public void UsingTheGateTogglesItsFrozenState()
    {
        var place = Place("Gate", CraftType.Gate);
        Prop gate = place.Data.Parent.Prop;
        // The gate is moved 1 m off its saved position; using it must put it back there.
        gate.Position += new Vector3(0f, 1f, 0f);
        // The gate's prompt sits 3.67 m along its right side.
        Player.Position = place.Position + new Vector3(3.67f, 0f, 0f);
        // Shown only grows, so counting it now lets the assert look only at messages from this
        // use.
        int from = TestGame.Shown.Count;
        TestGame.Do("", "Context");
        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to Open/Close the gate", TestGame.Shown.Skip(from));
        Assert.False(gate.IsPositionFrozen);
        Assert.False(place.Data.Parent.Frozen);
        Assert.Equal(place.Position, gate.Position);

        TestGame.Do("", "Context");
        Assert.True(gate.IsPositionFrozen);
        Assert.True(place.Data.Parent.Frozen);
    }

    [Fact]
    public void TheCampfirePurifiesWaterAndCooksFood()
    {
        SetCounts(1, "Bottle", "Water");
        // Starts: Bottle 1, Water 1, Clean water 2, Raw food 2. The asserts below fix the counts
        // after one purify and one cook.
        Items["Clean water"].Count = 2;
        Items["Raw food"].Count = 2;
        var place = Place("Campfire", CraftType.Campfire);
        Use(place, new Vector3(1.5f, 0f, 0f));
        TestGame.Choose("Purify water", "Cook");

        Assert.Equal(0, Count("Bottle"));
        Assert.Equal(0, Count("Water"));
        Assert.Equal(0, Count("Raw food"));
        Assert.Equal(1, Count("Clean water"));
        Assert.Equal(1, Count("Cooked food"));
    }

    [Fact]
    public void SleepingInTheTentPassesTimeAndRestsThePlayer()
    {
        var settings = JsonDatas.ZombiModDatas.Settings;
        // Both needs settings are off for the sleep. The asserts then expect stamina 20→80, thirst
        // 50→48, hunger 50→47 and at least 4000 ms of game time.
        settings.EnableStamina = settings.EnableHungerThirst = false;
        var place = Place("Tent", CraftType.Tent);
        Abilities.Stamina.Value = 20;
        Abilities.Thirst.Value = 50;
        Abilities.Hunger.Value = 50;
        int start = Game.GameTime;
        // The tent's prompt sits 2.6 m behind it.
        Use(place, new Vector3(0f, -2.6f, 0f));

        Assert.Equal(80, Abilities.Stamina.Value);
        Assert.Equal(48, Abilities.Thirst.Value);
        Assert.Equal(47, Abilities.Hunger.Value);
        Assert.True(Game.GameTime - start >= 4000);
        Assert.False(Player.IsPositionFrozen);
    }

    [Fact]
    public void TheStorageKeepsWhatIsStoredAndGivesItBack()
    {
        // Trace: 3 Metal, two stores leave 1 in the backpack, and one pick brings it to 2 with 1
        // left in storage.
        SetCounts(3, "Metal");
        var place = Place("Storage", CraftType.Storage);
        Use(place, new Vector3(0f, -0.8f, 0f));
        TestGame.Choose("Store", "Metal", "Metal");
        Assert.Equal(1, Count("Metal"));
        TestGame.Do("FrontendCancel");
        TestGame.Choose("Pick", "Metal");

        Assert.Equal(2, Count("Metal"));
        Assert.Equal(1, place.Storage["Metal"]);
    }

    [Fact]
    public void TheStorageHoldsAtMostTwentyOfEachItem()
    {
        SetCounts(3, "Metal");
        var place = Place("Storage", CraftType.Storage);
        // The stored count is set straight to the cap, so the store choice must move nothing: the
        // backpack keeps 3 and storage stays at 20.
        place.Storage = new Dictionary<string, int> { { "Metal", 20 } };
        Use(place, new Vector3(0f, -0.8f, 0f));
        TestGame.Choose("Store", "Metal");

        Assert.Equal(3, Count("Metal"));
        Assert.Equal(20, place.Storage["Metal"]);
    }

    [Fact]
    public void TheWorkbenchCraftsBuildsAndUpgradesTheBackpack()
    {
        // Trace: the Barrier takes 2 Wood and 2 Metal (5→3). The backpack upgrade from level 0 to
        // 1 then takes 4 Cloth, 2 Plastic and 1 Metal (3→2).
        SetCounts(5, "Wood", "Metal", "Cloth", "Plastic");
        var place = Place("Workbench", CraftType.Workbench);
        Use(place, new Vector3(1f, 0f, 0f));
        TestGame.Choose("Crafts", "Barrier");
        Assert.Equal(1, Count("Barrier"));
        Assert.Equal(3, Count("Wood"));
        Assert.Equal(3, Count("Metal"));

        TestGame.Do("FrontendCancel");
        TestGame.Choose("Upgrade", "Backpack");
        Assert.Equal(1, JsonDatas.ZombiModDatas.Player.Backpack.Level);
        Assert.Equal(1, Count("Cloth"));
        Assert.Equal(3, Count("Plastic"));
        Assert.Equal(2, Count("Metal"));
        Assert.Equal(new Model("prop_zombimod_bp_1"), ItemsFunctionnality.CurrentBP.Model);
    }

    [Fact]
    public void TheBackpackCannotBeUpgradedPastItsTopLevel()
    {
        // At level 2 an upgrade with 15 of every material must leave both the level and the Cloth
        // count unchanged.
        JsonDatas.ZombiModDatas.Player.Backpack.Level = 2;
        SetCounts(15, "Cloth", "Plastic", "Metal");
        var place = Place("Workbench", CraftType.Workbench);
        Use(place, new Vector3(1f, 0f, 0f));
        TestGame.Choose("Upgrade", "Backpack");

        Assert.Equal(2, JsonDatas.ZombiModDatas.Player.Backpack.Level);
        Assert.Equal(15, Count("Cloth"));
    }

    [Fact]
    public void ClosingTheWorkbenchMenuEndsTheWorkbenchSession()
    {
        var place = Place("Workbench", CraftType.Workbench);
        Use(place, new Vector3(1f, 0f, 0f));
        // Using the workbench holds the player still while its menu is open.
        Assert.True(Player.IsPositionFrozen);

        int from = TestGame.Shown.Count;
        // Two ticks after the cancel let the session end and the prompt show again.
        TestGame.Do("FrontendCancel", "", "");

        Assert.Equal(ItemsFunctionnality.CraftInteractionState.None, Builds.interactionState);
        Assert.False(Player.IsPositionFrozen);
        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to use the workbench", TestGame.Shown.Skip(from));
    }

    [Theory]
    [InlineData("Campfire", CraftType.Campfire, 1.5f, null)]
    [InlineData("Workbench", CraftType.Workbench, 1f, "Crafts")]
    public void AMoveKeyEndsTheSessionWithNoMenuLeftShown(string name, CraftType type, float offset, string submenu)
    {
        var place = Place(name, type);
        Use(place, new Vector3(offset, 0f, 0f));
        if (submenu != null) TestGame.Choose(submenu);
        // The campfire row leaves its menu open, and the workbench row leaves a submenu open. In
        // both cases the move key and one tick must close every menu.
        TestGame.Do("MoveUpOnly", "");

        Assert.Equal(ItemsFunctionnality.CraftInteractionState.None, Builds.interactionState);
        Assert.False(Menu.pool.AreAnyVisible);
    }

    [Fact]
    public void SavedBuildsWhosePropsCannotBeMadeAllLeaveTheSave()
    {
        // Two barriers whose parent model name is empty, so neither can be built as a prop.
        for (int i = 0; i < 2; i++) Save("Barrier", CraftType.Barrier).Data.Parent.PropName = "";
        ItemsFunctionnality.init = false;
        TestGame.Do("", "");
        TestGame.OpenMenu("Edit build");

        // The file at jsonPath is read, not the in-memory list, so the check is on what was
        // written to disk.
        var saved = JsonConvert.DeserializeObject<JsonDatas>(System.IO.File.ReadAllText(JsonDatas.jsonPath)).PlacedCrafts;
        Assert.DoesNotContain(saved, placed => placed.Data.Parent.PropName == "");
    }

    [Fact]
    public void TheQuadcopterTableBuildsTheDroneAndItsParts()
    {
        // The drone and its taser take 13 Electronic: only a level 2 backpack holds that many.
        JsonDatas.ZombiModDatas.Player.Backpack.Level = 2;
        // Costs traced in the asserts below: Plastic 6+2, Electronic 8+5, Metal 5, Battery 2+2,
        // Flashlight 1, Weapon parts 2.
        SetCounts(15, "Plastic", "Electronic", "Metal", "Battery", "Flashlight", "Weapon parts");
        var place = Place("QuadcopterTable", CraftType.QuadcopterTable);
        Use(place, new Vector3(0f, -0.9f, 0f));
        TestGame.Choose("Craft Quadcopter", "Flashlight", "Weapons", "Taser");

        Assert.NotNull(JsonDatas.ZombiModDatas.Quadcopter);
        Assert.NotNull(JsonDatas.ZombiModDatas.Quadcopter.Light);
        Assert.Equal(WeaponHash.StunGun, JsonDatas.ZombiModDatas.Quadcopter.Weapon.WeaponEquiped);
        Assert.Equal(15 - 6 - 2, Count("Plastic"));
        Assert.Equal(15 - 8 - 5, Count("Electronic"));
        Assert.Equal(15 - 5, Count("Metal"));
        Assert.Equal(15 - 2 - 2, Count("Battery"));
        Assert.Equal(15 - 1, Count("Flashlight"));
        Assert.Equal(15 - 2, Count("Weapon parts"));
        // The drone is out, and the table keeps its props.
        Assert.NotNull(JsonDatas.ZombiModDatas.Quadcopter.Prop);
        // Single also requires the table to have exactly one child prop.
        Assert.True(place.Data.Children.Single().Prop.Exists());
    }

    [Fact]
    public void TheGunsmithBenchRepairsMakesAmmoAndFitsASilencer()
    {
        SetCounts(5, "Weapon parts", "Silencer");
        var place = Place("GunsmithBench", CraftType.GunsmithBench);
        Player.Weapons.Give(WeaponHash.Pistol, 10, true, true);
        // The tick after giving the pistol is what makes the Weapons.Pistol["Pistol"] entry read
        // on the next line available.
        TestGame.Do("");
        var saved = JsonDatas.ZombiModDatas.Weapons.Pistol["Pistol"];
        saved.Durability = 50;
        int from = TestGame.Shown.Count;
        Use(place, new Vector3(0f, -0.9f, 0f));
        TestGame.Choose("Pistols", "Pistol", "Increase Durability", "Craft Ammo", "Components", "Suppressor");
        TestGame.Do("");

        // The Pistols menu lists the pistol the player holds and has no row for CombatPistol,
        // which the player does not hold.
        Assert.Contains("> Pistol >>", TestGame.Shown.Skip(from));
        Assert.DoesNotContain("  CombatPistol >>", TestGame.Shown.Skip(from));
        // Trace: durability 50→70, ammo 10→20, Weapon parts 5−4−1=0, Silencer 5→4, and the saved
        // silencer value is 100.
        Assert.Equal(70, saved.Durability);
        Assert.Equal(20, Player.Weapons[WeaponHash.Pistol].Ammo);
        Assert.Equal(5 - 4 - 1, Count("Weapon parts"));
        Assert.Equal(4, Count("Silencer"));
        Assert.Equal(100, saved.Silencer);
    }

    [Fact]
    public void TheGunsmithBenchPaintsCamosAndTintsWithPaint()
    {
        JsonDatas.ZombiModDatas.Player.Backpack.Level = 1;
        SetCounts(10, "Paint", "Weapon parts");
        var place = Place("GunsmithBench", CraftType.GunsmithBench);
        Player.Weapons.Give(WeaponHash.Pistol, 10, true, true);
        Use(place, new Vector3(0f, -0.9f, 0f));
        TestGame.Choose("Pistols", "Pistol", "Camos", "Digital Camo", "Camo tints", "Red");
        // Two cancels climb back from Camo tints and Camos to the pistol's menu, where Tints is
        // chosen.
        TestGame.Do("FrontendCancel", "FrontendCancel");
        TestGame.Choose("Tints", "Gold tint");

        var pistol = Player.Weapons[WeaponHash.Pistol];
        var camo = (WeaponComponentHash)Embeddedjsons.GunsmithDatas.Pistols["Pistol"].Camos["Digital Camo"].Hash;
        Assert.True(pistol.Components[camo].Active);
        Assert.Equal(13, GTA.Native.Function.Call<int>(GTA.Native.Hash.GET_PED_WEAPON_COMPONENT_TINT_INDEX, Player, WeaponHash.Pistol, camo));
        Assert.Equal(2, (int)pistol.Tint);
        // Paint spent: 3, then 1, then 2, leaving 4. Weapon parts spent: 2.
        Assert.Equal(10 - 3 - 1 - 2, Count("Paint"));
        Assert.Equal(10 - 2, Count("Weapon parts"));
    }

    /// <summary>The cost class of a component comes from its name.</summary>
    [Theory]
    [InlineData("Default Clip")]
    [InlineData("Extended Clip", "Weapon parts", 4)]
    [InlineData("Flashlight", "Flashlight", 1, "Weapon parts", 1)]
    [InlineData("Suppressor", "Silencer", 1)]
    [InlineData("Yusuf Amir Luxury Finish", "Metal", 2, "Paint", 3)]
    public void AGunsmithComponentCostsWhatItsNameSays(string component, params object[] cost)
    {
        // Every material starts at 5. Any material not named in cost must still be 5 afterwards.
        var materials = new[] { "Weapon parts", "Flashlight", "Silencer", "Metal", "Paint" };
        SetCounts(5, materials);
        var place = Place("GunsmithBench", CraftType.GunsmithBench);
        Player.Weapons.Give(WeaponHash.Pistol, 10, true, true);
        Use(place, new Vector3(0f, -0.9f, 0f));
        TestGame.Choose("Pistols", "Pistol", "Components", component);

        var hash = (WeaponComponentHash)Embeddedjsons.GunsmithDatas.Pistols["Pistol"].Components[component].Hash;
        Assert.True(Player.Weapons[WeaponHash.Pistol].Components[hash].Active);
        var spent = new Dictionary<string, int>();
        // cost is read as name, count pairs. For "Flashlight", spent becomes {Flashlight: 1,
        // Weapon parts: 1}, so both end at 4 and the rest at 5.
        for (int i = 0; i < cost.Length; i += 2) spent[(string)cost[i]] = (int)cost[i + 1];
        foreach (var key in materials)
            Assert.Equal(5 - (spent.TryGetValue(key, out int n) ? n : 0), Count(key));
    }
}
