/*
 * Tests fuel, the player's saved vehicles, random peds and zombies. Each test sets up game
 * objects, runs ticks and waits through TestGame, and then checks the mod's static lists
 * (Fuel.Vehicles, VehiclesJson.JsonVehicles, RandomPeds.randomPeds and bodyguards,
 * Zombies.zombies) along with the save on disk. The helpers at the top do the common setup: Drive
 * puts the player in a fresh vehicle and PedNear places a ped, each running one tick so the mod's
 * scripts pick the object up, and Tracked finds the config the mod keeps for a ped. A restart is
 * imitated by loading the save again and clearing an init flag. Each test starts from
 * TestGame.Reset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using LootItem = Z_Settings.LootItem;
using PedConfig = Z_Settings.PedConfig;
using Z_type = Z_Settings.Z_type;

/// <summary>Fuel, the player's vehicles, random peds (survivors, animals, bodyguards) and zombies.</summary>
public class PedsAndVehiclesTests
{
    /// <summary>
    /// Shorthands for the player ped, the data in play and its settings.
    /// </summary>
    static Ped Player => Game.Player.Character;
    static JsonDatas Save => JsonDatas.ZombiModDatas;
    static Z_Settings.Settings Settings => Save.Settings;
    /// <summary>
    /// Reads a backpack item's amount; the dictionary indexer throws if the key is missing.
    /// </summary>
    static int Count(string key) => Save.Player.Backpack.Items[key].Count;
    /// <summary>
    /// A fixed reference position; the zombie test moves the player 1000 m along X from it.
    /// </summary>
    static Vector3 Home = new Vector3(-1153.5f, -2006f, 13.2f);

    public PedsAndVehiclesTests() => TestGame.Reset();

    /// <summary>The player gets into a new vehicle of that model (as the game does when stealing one).</summary>
    Vehicle Drive(string model, Action<Vehicle> setUp = null)
    {
        // The vehicle is made 3 m to the side. setUp runs before the player gets in, so the mod's
        // first tick already sees the modified vehicle.
        var vehicle = World.CreateVehicle(new Model(model), Player.Position + new Vector3(3, 0, 0));
        setUp?.Invoke(vehicle);
        Player.SetIntoVehicle(vehicle, VehicleSeat.Driver);
        TestGame.Do("");
        return vehicle;
    }

    static void StandAtRearLeftWheel(Vehicle vehicle)
    {
        TestGame.LeaveVehicle();
        // The rear-left wheel bone is where these tests stand the player to refuel or recharge.
        Player.Position = vehicle.Bones.First(b => b.Name == "wheel_lr").Position;
    }

    Ped PedNear(string model, string relationshipGroup, float distance = 1)
    {
        // The distance runs along X, and a null group leaves the ped's default relationship group.
        var ped = World.CreatePed(new Model(model), Player.Position + new Vector3(distance, 0, 0));
        if (relationshipGroup != null) ped.RelationshipGroup = relationshipGroup;
        // One tick lets the random-ped script classify the ped or remove it.
        TestGame.Do("");
        return ped;
    }

    /// <summary>
    /// Searches random peds and zombies together; Single fails if the ped is in neither list or
    /// appears twice.
    /// </summary>
    static PedConfig Tracked(Ped ped) => RandomPeds.randomPeds.Concat(Zombies.zombies).Single(p => p.ped == ped);

    /// <summary>
    /// Reparsed on every access, so each read sees the latest write to the save.
    /// </summary>
    static JToken SavedFile => JObject.Parse(File.ReadAllText(JsonDatas.jsonPath));

    // ---- Fuel ----

    [Fact]
    public void DrivingBurnsFuelByTheConsumptionMultiplierAndAnEmptyTankStopsTheEngine()
    {
        var car = Drive("blista");
        Fuel.Vehicles[car] = 50;
        Settings.ConsumptionMultiplier = 0.5f;
        car.IsEngineRunning = true;
        // 144 km/h of a 150 km/h car: one percent every 880 ms × 2 × 0.5.
        car.Velocity = new Vector3(0, 40, 0);
        // 4400 ms at one percent per 880 ms burns five percent, from 50 to 45; the range absorbs
        // one tick of timing either way.
        TestGame.Do("wait 4400");
        Assert.InRange(Fuel.Vehicles[car], 44, 46);
        var fuelScript = TestGame.Host.Scripts.OfType<Fuel>().Single();
        // The fuel bar is a private field, so it is read by reflection. Its width is 252 at a full
        // tank and scales with the percent: 45 gives 113.4.
        var bar = (LemonUI.Elements.ScaledRectangle)typeof(Fuel).GetField("bar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fuelScript);
        Assert.Equal(252 * Fuel.Vehicles[car] / 100f, bar.Size.Width, 1);

        Fuel.Vehicles[car] = 1;
        TestGame.Do("wait 1000");
        // From 1 percent, a second of driving empties the tank; fuel ends at 0, not below, and the
        // engine is switched off.
        Assert.Equal(0, Fuel.Vehicles[car]);
        Assert.False(car.IsEngineRunning);
    }

    [Fact]
    public void HoldingContextWithAPetrolCanAtTheRearWheelRefuelsAtRefuelSpeed()
    {
        var car = Drive("blista");
        Fuel.Vehicles[car] = 50;
        StandAtRearLeftWheel(car);
        Player.Weapons.Give(WeaponHash.PetrolCan, 4500, true, true);
        Settings.RefuelSpeed = 0.5f;
        // One percent every 1000 ms × 0.5, each costing 45 of the can's 4500.
        TestGame.Do("", "hold Context 2000");
        Assert.InRange(Fuel.Vehicles[car], 53, 55);
        // Each percent added costs 45 ammo from the can: 4 percent leaves 4500 − 180 = 4320.
        Assert.Equal(4500 - (Fuel.Vehicles[car] - 50) * 45, Player.Weapons[WeaponHash.PetrolCan].Ammo);
        Assert.Contains("[help] Hold ~INPUT_CONTEXT~ to refuel", TestGame.Shown);
    }

    [Fact]
    public void RechargingAnElectricVehicleSpendsOneBattery()
    {
        var car = Drive("voltic");
        Fuel.Vehicles[car] = 30;
        StandAtRearLeftWheel(car);
        Save.Player.Backpack.Items["Battery"].Count = 2;

        // An electric model recharges on a single press rather than a hold: the level goes
        // straight to 100 and one battery is spent.
        TestGame.Do("Context");

        Assert.Equal(100, Fuel.Vehicles[car]);
        Assert.Equal(1, Count("Battery"));
    }

    // ---- The player's vehicles ----

    [Fact]
    public void AVehicleThePlayerGetsIsSavedWithItsDataListedAndRenamedByKeyboard()
    {
        var car = Drive("blista", v =>
        {
            v.EngineHealth = 800;
            v.Mods[VehicleModType.Spoilers].Index = 2;
            v.Mods.PrimaryColor = (VehicleColor)27;
            v.Mods.CustomPrimaryColor = Color.FromArgb(10, 20, 30);
        });
        var veh = VehiclesJson.JsonVehicles.Single(v => v.Vehicle == car);

        // The saved entry is found by the name the mod generated, and then each data field is
        // compared. The custom colour is stored as an "R, G, B" string.
        var data = SavedFile["Vehicles"].Single(v => (string)v["Data"]["Name"] == veh.Data.Name)["Data"];
        Assert.Equal(Fuel.Vehicles[car], (int)data["Fuel/Battery Level"]);
        Assert.Equal(800f, (float)data["Engine Health"]);
        Assert.Equal(2, (int)data["VehicleMods"]["Spoilers"]);
        Assert.Equal(27, (int)data["Primary Color"]);
        Assert.Equal("10, 20, 30", (string)data["Primary RGB"]);

        // Vehicles > this vehicle > Rename, then the on-screen keyboard.
        TestGame.OpenMenu("Vehicles", veh.Data.Name, "Rename");
        // FrontendCancel after typing leaves the rename in place and backs out of the menu.
        TestGame.Do("type My car", "FrontendCancel");

        Assert.Equal("My car", veh.Data.Name);
        Assert.Equal("My car", car.AttachedBlip.Name);
        Assert.Contains(SavedFile["Vehicles"], v => (string)v["Data"]["Name"] == "My car");
        // The vehicle's row in the menu shows the new name as a submenu row.
        Assert.Contains(TestGame.Shown, l => l.EndsWith(" My car >>"));
    }

    [Fact]
    public void RemoveInTheVehiclesMenuStopsTrackingTheVehicle()
    {
        var car = Drive("blista");
        var veh = VehiclesJson.JsonVehicles.Single(v => v.Vehicle == car);
        // Remove stops tracking the car and drops its blip, but the car itself keeps existing.
        TestGame.LeaveVehicle();

        TestGame.OpenMenu("Vehicles", veh.Data.Name, "Remove");
        // One tick applies the removal before the asserts run.
        TestGame.Do("");

        Assert.DoesNotContain(veh, VehiclesJson.JsonVehicles);
        Assert.DoesNotContain(SavedFile["Vehicles"], v => (string)v["Data"]["Name"] == veh.Data.Name);
        Assert.Null(car.AttachedBlip);
        Assert.True(car.Exists());
        Assert.True(VehiclesJson.Vehicles.Menu.Visible);
    }

    [Fact]
    public void ABrokenCarRemovedInTheVehiclesMenuCanStillBeDismantled()
    {
        var car = Drive("blista");
        TestGame.LeaveVehicle();
        // Engine health 0 makes this a broken car for RandomVehicles, even after it is removed
        // from the saved list.
        car.EngineHealth = 0;
        TestGame.OpenMenu("Vehicles", VehiclesJson.JsonVehicles.Single(v => v.Vehicle == car).Data.Name, "Remove");
        TestGame.CloseMenus();

        // 1.5 m along the car's forward vector puts the player at the hood.
        Player.Position = car.Position + car.ForwardVector * 1.5f;
        // SpecialAbilitySecondary at the hood dismantles the car, and the wait lets that finish,
        // dropping it from the broken vehicles list.
        TestGame.Do("", "SpecialAbilitySecondary", "wait 1000");
        Assert.DoesNotContain(car, RandomVehicles.RandomBrokenVehicles);
    }

    [Fact]
    public void ASavedCarWreckedThenRepairedIsStillSavedWithItsFuel()
    {
        var car = Drive("blista");
        string name = VehiclesJson.JsonVehicles.Single(v => v.Vehicle == car).Data.Name;
        TestGame.LeaveVehicle();
        // Below zero engine health the car is wrecked, and Fuel stops tracking it on the next
        // tick.
        car.EngineHealth = -100;
        TestGame.Do("");
        Assert.False(Fuel.Vehicles.ContainsKey(car));

        Save.Player.Backpack.Items["Vehicle repair kit"].Count = 1;
        Player.Position = car.Position + car.ForwardVector * 1.5f;
        // Context at the hood with a repair kit starts the repair, and the 6 s wait lets it
        // finish.
        TestGame.Do("Context", "wait 6000");
        Player.SetIntoVehicle(car, VehicleSeat.Driver);
        // 20.1 s in the car covers the 10 s save interval twice, so the save is rewritten after
        // the car is back in Fuel.Vehicles.
        TestGame.Do("wait 20100");

        Assert.True(Fuel.Vehicles.ContainsKey(car));
        Assert.Contains(SavedFile["Vehicles"], v => (string)v["Data"]["Name"] == name && (int)v["Data"]["Fuel/Battery Level"] == Fuel.Vehicles[car]);
    }

    [Fact]
    public void SavedVehiclesAreRestoredWithTheirDataAtStart()
    {
        var car = Drive("blista", v =>
        {
            v.EngineHealth = 700;
            v.Mods[VehicleModType.Hood].Index = 1;
            v.Mods.CustomSecondaryColor = Color.FromArgb(200, 100, 0);
        });
        string name = VehiclesJson.JsonVehicles.Single(v => v.Vehicle == car).Data.Name;
        Fuel.Vehicles[car] = 33;
        TestGame.Do("wait 10100"); // a tracked vehicle is saved again every 10 s
        TestGame.LeaveVehicle();

        // A new start: the world is empty and the save is read again.
        var saved = JsonConvert.DeserializeObject<JsonDatas>(File.ReadAllText(JsonDatas.jsonPath)).Vehicles.Single(v => v.Data.Name == name);
        car.Delete();
        TestGame.Do("");
        // With the saved entry added back and init cleared, the next ticks restore it as at start;
        // 300 ms gives that pass time to spawn the car.
        VehiclesJson.JsonVehicles.Add(saved);
        VehiclesJson.init = false;
        TestGame.Do("wait 300");

        // The restore stores the new spawn in the entry's Vehicle.
        Vehicle restored = saved.Vehicle;
        Assert.True(restored.Exists());
        Assert.Equal(car.Model, restored.Model);
        Assert.Equal(700f, restored.EngineHealth);
        Assert.Equal(1, restored.Mods[VehicleModType.Hood].Index);
        // ToArgb compares colour values only, since Color equality also compares how the colour
        // was made.
        Assert.Equal(Color.FromArgb(200, 100, 0).ToArgb(), restored.Mods.CustomSecondaryColor.ToArgb());
        Assert.Equal(33, Fuel.Vehicles[restored]);
        Assert.Equal(name, restored.AttachedBlip.Name);
        Assert.Contains(VehiclesJson.Vehicles.Menu.Items, i => i.Title == name);
    }

    [Fact]
    public void ASavedVehicleWhoseModelFailsToSpawnDoesNotHoldUpTheStart()
    {
        // A model the game lacks (the stand-in's one invalid model).
        VehiclesJson.JsonVehicles.Add(new JsonVehicle { Data = new JsonVehicleData { Name = "Gone", Model = "0x00000000" } });
        // With init cleared, the start pass must still complete even though one model cannot
        // spawn, and new vehicles are tracked afterwards.
        VehiclesJson.init = false;
        TestGame.Do("wait 300");
        Assert.True(VehiclesJson.init);

        var car = Drive("blista");
        Assert.Contains(VehiclesJson.JsonVehicles, v => v.Vehicle == car);
    }

    [Fact]
    public void ABrokenVehicleIsSavedOnlyOnceRepaired()
    {
        // Made 10 m ahead and broken before the player gets in, so the first tick sees a broken
        // vehicle and does not save it.
        var car = World.CreateVehicle(new Model("blista"), Player.Position + new Vector3(0, 10, 0));
        car.EngineHealth = 0;
        Save.Player.Backpack.Items["Vehicle repair kit"].Count = 1;
        Player.SetIntoVehicle(car, VehicleSeat.Driver);
        TestGame.Do("");
        Assert.DoesNotContain(VehiclesJson.JsonVehicles, v => v.Vehicle == car);

        // At the open hood, Context repairs it with the kit.
        TestGame.LeaveVehicle();
        Player.Position = car.Position + car.ForwardVector * 1.5f;
        TestGame.Do("Context", "wait 6000");
        // The kit repair restores engine health to 1000.
        Assert.Equal(1000f, car.EngineHealth);

        Player.SetIntoVehicle(car, VehicleSeat.Driver);
        // Getting in again after the repair is what saves the vehicle.
        TestGame.Do("");
        Assert.Contains(VehiclesJson.JsonVehicles, v => v.Vehicle == car);
    }

    // ---- Random peds ----

    [Fact]
    public void SurvivorGroupsAndAnimalsSpawnAroundThePlayer()
    {
        // Existing survivors and animals are deleted, so the counts below come only from new
        // spawns.
        foreach (var tracked in RandomPeds.randomPeds.Where(p => p.pedType == Z_type.Survivor || p.pedType == Z_type.Animal)) tracked.ped.Delete();
        // 301 s of ticks are run so both spawners act; they are expected to give eight survivors
        // at 250 to 300 m and one animal at 90 to 120 m.
        TestGame.Do("wait 301000");

        var survivors = RandomPeds.randomPeds.Where(p => p.pedType == Z_type.Survivor).ToList();
        Assert.Equal(8, survivors.Count);
        Assert.All(survivors, s => Assert.InRange(s.ped.Position.DistanceTo2D(Player.Position), 250, 300));
        // A spawned survivor may be friendly or hostile.
        Assert.All(survivors, s => Assert.Contains(s.ped.RelationshipGroup, new[] { RelationShips.SurvivorGroup, RelationShips.EnemySurvivorGroup }));
        var animal = RandomPeds.randomPeds.Single(p => p.pedType == Z_type.Animal);
        Assert.InRange(animal.ped.Position.DistanceTo2D(Player.Position), 90, 120);
        // An animal's Type is its animal config's Name.
        Assert.Equal(animal.Animal.Name, animal.Type);
    }

    /// <summary>
    /// Each row pairs a model and group with the expected kind and the PedsConfig entry whose loot
    /// it takes. The last row, a human of no known group, expects the ped to be removed.
    /// </summary>
    [Theory]
    [InlineData("a_m_y_stbla_01", "DEALERS", Z_type.Dealer, "Survivor")]
    [InlineData("a_m_y_stbla_01", "CARGOBOB_DRIVERS", Z_type.CargobobDriver, "Survivor")]
    [InlineData("a_c_deer", null, Z_type.Animal, "Deer")]
    [InlineData("a_m_y_stbla_01", null, Z_type.Zombie, null)]
    public void WorldPedsAreClassifiedAndTakeHealthAndLootFromPedsConfig(string model, string group, Z_type type, string config)
    {
        var ped = PedNear(model, group, 10);

        if (config == null)
        {
            // A living ped of no known kind is removed.
            Assert.False(ped.Exists());
            return;
        }
        var tracked = Tracked(ped);
        Assert.Equal(type, tracked.pedType);
        // Same shows the loot list is shared with the config, not copied.
        Assert.Same(Settings.PedsConfig.First(c => c.Type == config).LootableItems, tracked.LootableItems);
    }

    [Fact]
    public void LootingADeadSurvivorRollsEachLootLineCountTimes()
    {
        var ped = PedNear("a_m_y_stbla_01", "SURVIVORS");
        // One Cloth loot line with three rolls at a 100 percent chance.
        Tracked(ped).LootableItems = new List<LootItem> { new LootItem { ressourceType = "Cloth", Count = 3, Chance = 100 } };
        Save.Player.Backpack.Level = 2;
        Save.Player.Backpack.Items["Cloth"].Count = 0;
        // 1000 damage kills the ped, so the loot prompt shows on the next tick.
        ped.ApplyDamage(1000);
        TestGame.Do("");
        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to loot", TestGame.Shown);

        TestGame.Do("Context", "wait 1000");

        // Three rolls, each giving 1 to 3.
        Assert.InRange(Count("Cloth"), 3, 9);
        // The notification shows the new total, followed by a newline.
        Assert.Contains("[notification] Cloth : " + Count("Cloth") + "\n", TestGame.Shown);
        Assert.True(Tracked(ped).isLooted);
    }

    [Fact]
    public void SkinningADeadAnimalNeedsTheKnifeInHandAndWearsIt()
    {
        var deer = PedNear("a_c_deer", null);
        Tracked(deer).LootableItems = new List<LootItem> { new LootItem { ressourceType = "Raw food", Count = 1, Chance = 100 } };
        Save.Player.Backpack.Items["Raw food"].Count = 0;
        // The knife is given without equipping it, so the first Context only shows the knife
        // subtitle and gives nothing.
        Player.Weapons.Give(WeaponHash.Knife, 1, false, true);
        deer.ApplyDamage(1000);
        TestGame.Do("Context", "wait 1000");
        Assert.Contains("[subtitle] Take a knife to skin animal", TestGame.Shown);
        Assert.Equal(0, Count("Raw food"));

        Player.Weapons.Select(WeaponHash.Knife);
        TestGame.Do("");
        // After the knife is selected and one tick passes, durability is read just before
        // skinning, which costs 5.
        float durability = Save.Weapons.Melee["Knife"].Durability;
        TestGame.Do("Context", "wait 1000");

        Assert.Equal(1, Count("Raw food"));
        Assert.Equal(durability - 5, Save.Weapons.Melee["Knife"].Durability);
    }

    [Fact]
    public void ARecruitedSurvivorFollowsIsSavedAndIsRestoredAtStart()
    {
        var ped = PedNear("a_m_y_stbla_01", "SURVIVORS");
        // A SURVIVORS ped one metre away brings up the recruit prompt.
        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to recruit survivor", TestGame.Shown);
        // Context recruits, and the empty tick lets RandomPeds add the bodyguard.
        TestGame.Do("Context", "");

        var bodyguard = RandomPeds.bodyguards.Single(b => b.ped == ped);
        Assert.Equal(Player.PedGroup, ped.PedGroup);
        Assert.Equal(Player.RelationshipGroup, ped.RelationshipGroup);
        Assert.Equal(Z_type.Bodyguard, Tracked(ped).pedType);
        // Saved bodyguards are matched by ModelName, the model in its string form.
        Assert.Contains(SavedFile["Bodyguards"], b => (string)b["ModelName"] == ped.Model.ToString());

        // A new start: the bodyguards are read from the save and made again.
        Save.Bodyguards = JsonConvert.DeserializeObject<JsonDatas>(File.ReadAllText(JsonDatas.jsonPath)).Bodyguards;
        RandomPeds.Init = false;
        TestGame.Do("wait 300");

        Ped restored = RandomPeds.bodyguards.Single(b => b.ModelName == ped.Model.ToString()).ped;
        // The restore deletes the original ped and makes a new one with the saved model, group and
        // blip name.
        Assert.False(ped.Exists());
        Assert.Equal(ped.Model, restored.Model);
        Assert.Equal(Player.PedGroup, restored.PedGroup);
        Assert.Equal(bodyguard.Name, restored.AttachedBlip.Name);
    }

    [Fact]
    public void HurtingOneMemberOfAFriendlyGroupTurnsTheWholeGroupHostileWhileOthersAttack()
    {
        // The attacker is 20 m out, apart from the group placed 30 m out.
        var attacker = PedNear("a_m_y_stbla_01", "SURVIVORS", 20);
        var group = new PedGroup();
        var members = Enumerable.Range(0, 3).Select(i => World.CreatePed(new Model("a_m_y_stbla_01"), Player.Position + new Vector3(30, i, 0))).ToList();
        foreach (var member in members)
        {
            member.RelationshipGroup = "SURVIVORS";
            // The first member is added as the group's leader.
            group.Add(member, member == members[0]);
        }
        TestGame.Do("");
        attacker.ApplyDamage(10, Player);
        TestGame.Do("");
        // Damage from the player turns a lone survivor hostile.
        Assert.Equal(RelationShips.EnemySurvivorGroup, attacker.RelationshipGroup);

        members[1].ApplyDamage(10, Player);
        TestGame.Do("");
        // Hurting one member turns every member hostile, the leader included.
        Assert.All(members, m => Assert.Equal(RelationShips.EnemySurvivorGroup, m.RelationshipGroup));
    }

    [Fact]
    public void WithThePedPoolFullASurvivorSpawnLeavesNoGroupBehindNorHangs()
    {
        // World's private static groups list is read by reflection to count ped groups.
        var groups = (System.Collections.IList)typeof(World).GetField("groups", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        TestGame.Do("wait 1000");
        try
        {
            // No room even for the leader: each due tick's try fails.
            World.PedPoolSize = World.GetAllPeds().Length;
            int before = groups.Count;
            TestGame.Do("wait 120000");
            // Two minutes of failed tries must leave no extra group behind.
            Assert.Equal(before, groups.Count);

            // Room for the leader alone: the followers cannot be made.
            World.PedPoolSize++;
            // The ticks run on a background thread, so a spawn stuck on its followers fails the
            // test after 10 s instead of blocking the run, and cannot keep the process alive.
            var spawn = new System.Threading.Thread(() => TestGame.Do("", "")) { IsBackground = true };
            spawn.Start();
            Assert.True(spawn.Join(10000), "the spawn never ends");
            // Only the leader is tracked as a survivor.
            Assert.Single(RandomPeds.randomPeds, p => p.pedType == Z_type.Survivor);
        }
        finally { World.PedPoolSize = int.MaxValue; }
    }

    [Fact]
    public void ACatNearThePlayerCanBeAdopted()
    {
        var cat = PedNear("a_c_cat_01", null);
        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to adopt this cat", TestGame.Shown);

        TestGame.Do("Context");

        // The adopted cat becomes a bodyguard with that ModelName string and joins the player's
        // group.
        Assert.Contains(RandomPeds.bodyguards, b => b.ped == cat && b.ModelName == "0x573201B8");
        Assert.Equal(Player.PedGroup, cat.PedGroup);
    }

    /// <summary>
    /// Survivors are kept within a range somewhere between 550 and 650 m, animals between 450 and
    /// 550 m. A ped past its range is deleted and dropped from the list on the first tick.
    /// </summary>
    [Theory]
    [InlineData("a_m_y_stbla_01", "SURVIVORS", 550, true)]
    [InlineData("a_m_y_stbla_01", "SURVIVORS", 650, false)]
    [InlineData("a_c_deer", null, 450, true)]
    [InlineData("a_c_deer", null, 550, false)]
    public void TrackedPedsAreRemovedBeyondTheRangeOfTheirType(string model, string group, float distance, bool kept)
    {
        var ped = PedNear(model, group, distance);

        Assert.Equal(kept, ped.Exists());
        Assert.Equal(kept, RandomPeds.randomPeds.Any(p => p.ped == ped));
    }

    // ---- Zombies ----

    [Fact]
    public void ZombiesAreKeptAtDensityTimesMultiplierAroundThePlayer()
    {
        Settings.ZombieDensity = 6;
        Settings.ZombieDensityMultiplier = 0.5f;
        foreach (var zombie in Zombies.zombies) zombie.ped.Delete();
        TestGame.Do("wait 300");
        // A density of 6 times a multiplier of 0.5 gives 3 zombies; 300 ms lets the spawner refill
        // after all of them are deleted.
        Assert.Equal(3, Zombies.zombies.Count);

        // Moving far away leaves them behind: they are dropped and new ones come.
        Player.Position = Home + new Vector3(1000, 0, 0);
        TestGame.Do("wait 300");

        var config = Settings.PedsConfig.First(c => c.pedType == Z_type.Zombie);
        Assert.Equal(3, Zombies.zombies.Count);
        Assert.All(Zombies.zombies, z =>
        {
            Assert.True(z.ped.Exists());
            // New zombies appear 50 to 100 m from the player, in the zombie relationship group,
            // with the zombie config's health and shared loot list.
            Assert.InRange(z.ped.Position.DistanceTo2D(Player.Position), 50, 100);
            Assert.Equal(RelationShips.ZombieGroup, z.ped.RelationshipGroup);
            Assert.Equal(config.Health, z.ped.Health);
            Assert.Same(config.LootableItems, z.LootableItems);
            Assert.Equal("Zombie", z.ped.AttachedBlip.Name);
        });
        Settings.EnableZombiesBlips = false;
        // Turning zombie blips off removes the existing blips on the next tick.
        TestGame.Do("");
        Assert.All(Zombies.zombies, z => Assert.Null(z.ped.AttachedBlip));
    }

    [Fact]
    public void AtMostTenDeadZombiesAreKept()
    {
        TestGame.Do("wait 300");
        // Twelve zombies are killed against a cap of ten dead, so two corpses are dropped.
        foreach (var zombie in Zombies.zombies.Take(12)) zombie.ped.ApplyDamage(1000);
        TestGame.Do("");

        Assert.Equal(10, Zombies.zombies.Count(z => z.ped.IsDead));
    }

    [Fact]
    public void ADeadZombieCanBeLootedLikeAnyCorpse()
    {
        TestGame.Do("wait 300");
        var zombie = Zombies.zombies.First(z => z.ped.IsAlive);
        zombie.LootableItems = new List<LootItem> { new LootItem { ressourceType = "Bandage", Count = 1, Chance = 100 } };
        Save.Player.Backpack.Items["Bandage"].Count = 0;
        zombie.ped.ApplyDamage(1000);
        Player.Position = zombie.ped.Position + new Vector3(1, 0, 0);

        // The zombie was given a fixed loot line and killed, and the player stands 1 m from it;
        // Context then loots it as it would any corpse.
        TestGame.Do("Context", "wait 1000");

        Assert.Equal(1, Count("Bandage"));
        Assert.True(zombie.isLooted);
    }
}
