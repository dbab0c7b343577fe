/*
 * Plays the world scripts through the test game's ticks: each test finds the single running
 * instance of a script by type, advances game time with TestGame.Do, moves the player ped, and
 * checks world objects, backpack counts and the lines recorded in TestGame.Shown. Draws from the
 * shared random generator are pinned with a RiggedRandom inside a using block, matched by their
 * (min, max) arguments, so a roll or a loot pick gives a known result only while that block runs.
 * Tests note the Shown count before acting and skip that many lines, so messages from earlier
 * steps can't satisfy an assertion.
 */
using System;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using Xunit;

/// <summary>
/// World events, cargobob drops, loot spots around the map and broken vehicles, played through the
/// scripts' ticks with the player walked (moved) where the player would go.
/// </summary>
public class WorldTests
{
    /// <summary>
    /// Looked up on each use, so it follows the current player character.
    /// </summary>
    static Ped Player => Game.Player.Character;
    /// <summary>
    /// The live backpack dictionary: a Count set here is what the scripts read and add to.
    /// </summary>
    static System.Collections.Generic.Dictionary<string, Zombimod.BackpackItemData> Items => JsonDatas.ZombiModDatas.Player.Backpack.Items;
    /// <summary>
    /// Single throws unless exactly one script of that type runs, so a test fails at once instead
    /// of driving the wrong instance.
    /// </summary>
    static T Script<T>() => TestGame.Host.Scripts.OfType<T>().Single();

    /// <summary>The mod's shared random generator with some draws fixed: rig(min, max) gives the value, or null to draw.</summary>
    sealed class RiggedRandom : Random, IDisposable
    {
        /// <summary>
        /// Captured at construction, so nested riggings restore in reverse order on Dispose.
        /// </summary>
        readonly Random saved = DracarysModHelper.rand;
        readonly Func<int, int, int?> rig;
        public RiggedRandom(Func<int, int, int?> rig) { this.rig = rig; DracarysModHelper.rand = this; }
        /// <summary>
        /// Only the two-argument Next is rigged; pairs the rig answers with null fall through to
        /// this instance's own base Random.
        /// </summary>
        public override int Next(int minValue, int maxValue) => rig(minValue, maxValue) ?? base.Next(minValue, maxValue);
        /// <summary>
        /// Puts the saved generator back; used in a using block so it runs even when an assertion
        /// inside fails.
        /// </summary>
        public void Dispose() => DracarysModHelper.rand = saved;
    }

    /// <summary>The start state, no world event's place loaded, and the player at the origin.</summary>
    public WorldTests()
    {
        TestGame.Reset();
        // Removing each event's IPL by name leaves no event place loaded at the start.
        foreach (var ev in Script<Events>().events) Function.Call(Hash.REMOVE_IPL, ev.Name);
        Player.Position = Vector3.Zero;
        // One frame lets the scripts see the new position before the test starts.
        TestGame.Do("");
    }

    /// <summary>Lets time run until the event is due for its next roll, and one frame more.</summary>
    static void WaitUntilDue(Events.Event ev) => TestGame.Do("wait " + (ev.SpawnedTime + ev.Interval - Game.GameTime), "");

    [Fact]
    public void ACrashedCargoAppearsOnItsIntervalAndItsCrateIsLootedWithContext()
    {
        // Among crashed-cargo events, the one whose next roll comes first, so no other crash takes
        // its turn during the wait.
        var crash = Script<Events>().events.Where(e => e.eventType == Events.EventType.CrashedCargo).OrderBy(e => e.SpawnedTime + e.Interval).First();
        // A 0 on the 0–100 roll passes the spawn check.
        using (new RiggedRandom((min, max) => min == 0 && max == 101 ? 0 : (int?)null))
            WaitUntilDue(crash);
        Assert.True(crash.isActive);
        Assert.Contains("[notification] A new cargo plane has just crashed", TestGame.Shown);
        Assert.Equal("Crashed plane", crash.EventBlip.Name);

        // The player walks up to the crate standing farthest from the others.
        var loot = crash.Lootables.OrderByDescending(l => crash.Lootables.Where(o => o != l).Min(o => o.Position.DistanceTo(l.Position))).First();
        Player.Position = loot.Prop.Position + new Vector3(1.5f, 0, 0);
        Items["Metal"].Count = 0;
        int shown = TestGame.Shown.Count;
        // Two draws of 2 Metal each.
        using (new RiggedRandom((min, max) => min == 0 && max == 4 ? 2 : min == 1 && max == 4 ? 2 : max == Events.CargoLoots.Count ? Events.CargoLoots.IndexOf("Metal") : (int?)null))
            TestGame.Do("", "Context", "wait 1500");

        // The help line is matched exactly, including the double space before the input token.
        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to loot", TestGame.Shown.Skip(shown));
        Assert.True(loot.isLooted);
        Assert.Equal(4, Items["Metal"].Count);
        Assert.Contains("[notification] Metal : 4\n", TestGame.Shown.Skip(shown));
        // Once the pickup ends the loot state is back at None, so another crate can be looted.
        Assert.Equal(Events.LootState.None, Script<Events>().lootState);
    }

    [Fact]
    public void ACrateWhosePickupIsCutShortIsLootedAndTheNextCanBeLooted()
    {
        var crash = Script<Events>().events.Where(e => e.eventType == Events.EventType.CrashedCargo).OrderBy(e => e.SpawnedTime + e.Interval).First();
        using (new RiggedRandom((min, max) => min == 0 && max == 101 ? 0 : (int?)null))
            WaitUntilDue(crash);
        var loot = crash.Lootables.OrderByDescending(l => crash.Lootables.Where(o => o != l).Min(o => o.Position.DistanceTo(l.Position))).First();
        Player.Position = loot.Prop.Position + new Vector3(1.5f, 0, 0);
        TestGame.Do("", "Context");
        // At most 20 frames for the pickup to reach Looting, so the interruption below hits it
        // mid-way.
        for (int i = 0; i < 20 && Script<Events>().lootState != Events.LootState.Looting; i++) TestGame.Do("");
        Player.Task.ClearAll(); // the player is hit: the pickup clip stops
        TestGame.Do("wait 1500");

        Assert.True(loot.isLooted);
        // Though cut short, the crate counts as looted and the state is freed.
        Assert.Equal(Events.LootState.None, Script<Events>().lootState);
    }

    [Fact]
    public void ADealerTradesOnlyWhenThePlayerHasEverythingHeWants()
    {
        var dealer = Script<Events>().events.Where(e => e.eventType == Events.EventType.Dealer).OrderBy(e => e.SpawnedTime + e.Interval).First();
        using (new RiggedRandom((min, max) => min == 0 && max == 101 ? 0 : (int?)null))
            WaitUntilDue(dealer);
        Assert.True(dealer.isActive);
        Assert.Contains("[notification] A new dealer has appeared", TestGame.Shown);

        // Coming near the place brings the dealer, who asks for three items.
        Player.Position = dealer.Position;
        TestGame.Do("");
        var ped = dealer.Peds[0];
        Assert.NotNull(ped.Ped);
        // Three distinct source types are asked for.
        Assert.Equal(3, ped.WantedSources.Select(w => w.SourceType).Distinct().Count());
        // One short of each wanted count, so the first Context must be refused and take nothing.
        foreach (var w in ped.WantedSources) Items[w.SourceType].Count = w.Count - 1;
        Player.Position = ped.Ped.Position + new Vector3(1, 0, 0);
        Player.Weapons.Remove(WeaponHash.Pistol);
        int shown = TestGame.Shown.Count;

        // A draw over DealerWeapons picks the pistol, which was taken from the ped above, so it
        // can only come from the trade.
        using (new RiggedRandom((min, max) => max == Events.DealerWeapons.Count ? Events.DealerWeapons.IndexOf(WeaponHash.Pistol) : (int?)null))
        {
            TestGame.Do("Context");
            Assert.Contains("[subtitle] You don't have all the required elements", TestGame.Shown.Skip(shown));
            Assert.All(ped.WantedSources, w => Assert.Equal(w.Count - 1, Items[w.SourceType].Count));

            // One more than each wanted count; afterwards exactly one of each is left, so the
            // dealer takes the wanted count and no more.
            foreach (var w in ped.WantedSources) Items[w.SourceType].Count = w.Count + 1;
            TestGame.Do("Context");
        }
        Assert.Contains("[help] Press ~INPUT_CONTEXT~ to Accept the deal", TestGame.Shown.Skip(shown));
        Assert.All(ped.WantedSources, w => Assert.Equal(1, Items[w.SourceType].Count));
        Assert.True(ped.isDealDone);
        Assert.Equal(WeaponHash.Pistol, Player.Weapons.Current.Hash);
        // The traded pistol is in hand with 5 rounds.
        Assert.Equal(5, Player.Weapons[WeaponHash.Pistol].Ammo);
        Assert.Contains("[notification] Pistol", TestGame.Shown.Skip(shown));
    }

    [Fact]
    public void AFailedEventRollWaitsAWholeIntervalBeforeTheNextRoll()
    {
        var crash = Script<Events>().events.Where(e => e.eventType == Events.EventType.CrashedCargo).OrderBy(e => e.SpawnedTime + e.Interval).First();
        // spawnChance + 1 fails the roll, and that failure still restarts the interval.
        using (new RiggedRandom((min, max) => min == 0 && max == 101 ? crash.spawnChance + 1 : (int?)null))
            WaitUntilDue(crash);
        Assert.False(crash.isActive);

        // From now on the rolls pass, but only while this event is due, so no other crash gets in first.
        using (new RiggedRandom((min, max) => min == 0 && max == 101 ? (Game.GameTime - crash.SpawnedTime > crash.Interval ? crash.spawnChance : 100) : (int?)null))
        {
            // Half a second before the interval ends the event is still off, and half a second
            // after it has spawned, so the failed roll reset SpawnedTime.
            TestGame.Do("wait " + (crash.Interval - 500));
            Assert.False(crash.isActive);
            TestGame.Do("wait 1000");
        }
        Assert.True(crash.isActive);
    }

    [Fact]
    public void AFlareCallsACargobobThatDropsACrateToLoot()
    {
        var drops = Script<Drops>();
        // Away from the last drop, so no cooldown holds the helicopter back.
        Vector3 flare = drops.drop.AreaToNotCheck + new Vector3(200, 100, 0);
        // Z of 0 puts the flare on the ground plane where the player stands.
        flare.Z = 0;
        Player.Position = flare + new Vector3(5, 0, 0);
        World.AddExplosion(flare, ExplosionType.Flare, 1, 0);
        // Within one second the whole flight runs: the phase is back to None, the Cargobob gone
        // and the crate within 2 m of the flare.
        TestGame.Do("wait 1000");

        Assert.Equal(Drops.DropPhase.None, drops.drop.phase);
        Assert.Equal(new Model(VehicleHash.Cargobob), drops.drop.vehicle.Model);
        Assert.False(drops.drop.vehicle.Exists());
        Prop crate = drops.drop.prop;
        Assert.True(crate.Position.DistanceTo(flare) < 2);

        Player.Position = crate.Position + new Vector3(1, 0, 0);
        Player.Weapons.Remove(WeaponHash.Pistol);
        Items["Water"].Count = 0;
        int shown = TestGame.Shown.Count;
        // Pinned draws: the pistol from DealerWeapons, 0 on the 0–100 roll and 1 on the 1–3 draw,
        // giving 15 pistol rounds and 1 Water reported in one notification that starts with the
        // weapon.
        using (new RiggedRandom((min, max) => max == Events.DealerWeapons.Count ? Events.DealerWeapons.IndexOf(WeaponHash.Pistol) : min == 0 && max == 101 ? 0 : min == 1 && max == 4 ? 1 : (int?)null))
            TestGame.Do("", "Context");

        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to loot drop", TestGame.Shown.Skip(shown));
        Assert.Equal(15, Player.Weapons[WeaponHash.Pistol].Ammo);
        Assert.Equal(1, Items["Water"].Count);
        Assert.Contains(TestGame.Shown.Skip(shown), line => line.StartsWith("[notification] Pistol\n") && line.Contains("Water : 1\n"));
    }

    [Fact]
    public void AHelicopterShotDownOnItsWayLetsTheNextFlareCallAnother()
    {
        var drops = Script<Drops>();
        Vector3 flare = drops.drop.AreaToNotCheck + new Vector3(200, -100, 0);
        flare.Z = 0;
        Player.Position = flare + new Vector3(5, 0, 0);
        World.AddExplosion(flare, ExplosionType.Flare, 1, 0);
        // Up to 20 frames until the helicopter is flying to the flare, so the damage lands during
        // the trip.
        for (int i = 0; i < 20 && drops.drop.phase != Drops.DropPhase.GoToDestination; i++) TestGame.Do("");
        // Shot down on its way: the wreck lies short of the flare.
        Vehicle first = drops.drop.vehicle;
        // Placed 60 m off and 50 m up, then given 1000 damage.
        first.Position = flare + new Vector3(60, 0, 50);
        first.ApplyDamage(1000);
        TestGame.Do("wait 1000");

        Vector3 next = flare + new Vector3(100, 0, 0);
        Player.Position = next + new Vector3(5, 0, 0);
        World.AddExplosion(next, ExplosionType.Flare, 1, 0);
        TestGame.Do("wait 1000");
        // A new vehicle and a crate near the second flare show the lost flight left nothing
        // blocking the next call.
        Assert.NotEqual(first, drops.drop.vehicle);
        Assert.True(drops.drop.prop.Position.DistanceTo(next) < 2);
    }

    [Fact]
    public void AFlareWhereTheLastCrateFellCallsNoHelicopterForFiveMinutes()
    {
        var drops = Script<Drops>();
        Vector3 flare = drops.drop.AreaToNotCheck + new Vector3(-200, 100, 0);
        flare.Z = 0;
        Player.Position = flare + new Vector3(5, 0, 0);
        World.AddExplosion(flare, ExplosionType.Flare, 1, 0);
        TestGame.Do("wait 1000");
        Vehicle first = drops.drop.vehicle;

        // After the first drop lands here, a flare at the same spot 11 s later calls nothing:
        // drop.vehicle is still the first one.
        TestGame.Do("wait 10000");
        World.AddExplosion(flare, ExplosionType.Flare, 1, 0);
        TestGame.Do("wait 1000");
        Assert.Equal(first, drops.drop.vehicle);

        // 300000 ms is five minutes; after it a flare at the same spot calls a new helicopter.
        TestGame.Do("wait 300000");
        World.AddExplosion(flare, ExplosionType.Flare, 1, 0);
        TestGame.Do("wait 1000");
        Assert.NotEqual(first, drops.drop.vehicle);
    }

    [Fact]
    public void ALootSpotIsTakenWithContextAndComesBackTwentyMinutesLater()
    {
        var spot = Script<Environment>().LootList.First(l => l.LootType == "Metal");
        Items["Metal"].Count = 0;
        int shown = TestGame.Shown.Count;
        Player.Position = spot.SpawnPosition + new Vector3(1, 0, 0);
        // One frame with the player 1 m away spawns the spot's prop.
        TestGame.Do("");
        Prop prop = spot.LootObj;
        Assert.True(prop.Exists());

        TestGame.Do("Context");
        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to loot", TestGame.Shown.Skip(shown));
        Assert.Contains("[notification] Metal : 1", TestGame.Shown.Skip(shown));
        Assert.Equal(1, Items["Metal"].Count);
        Assert.False(prop.Exists());

        // 1190000 ms is 19 min 50 s, and the spot is still empty.
        TestGame.Do("wait 1190000");
        Assert.Empty(World.GetNearbyProps(spot.SpawnPosition, 0.1f));
        // Twenty seconds more pass the twenty-minute mark, and exactly one prop of the spot's
        // model stands at its spawn position again.
        TestGame.Do("wait 20000");
        Assert.Equal(new Model(spot.PropName), World.GetNearbyProps(spot.SpawnPosition, 0.1f).Single().Model);
    }

    [Fact]
    public void AShopAisleIsSearchedWithContextOnceEveryTwentyMinutes()
    {
        // A shop shelf of the map.
        Prop shelf = World.CreateProp(new Model(0x0B18AA09), new Vector3(500, 500, 0), false, false);
        // Everything a search may give, zeroed so the sum afterwards counts only this search.
        string[] found = { "Alcohol", "Raw food", "Clean water", "Junk food", "Matches", "Water" };
        foreach (var item in found) Items[item].Count = 0;
        // A bat in hand checks that the search gives the held weapon back.
        Player.Weapons.Give(WeaponHash.Bat, 1, true, false);
        Player.Position = shelf.Position + new Vector3(1, 0, 0);
        int shown = TestGame.Shown.Count;

        // Context starts the search and five seconds let it finish.
        TestGame.Do("", "Context", "wait 5000");
        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to loot aisle", TestGame.Shown.Skip(shown));
        int total = found.Sum(item => Items[item].Count);
        // One search yields between 1 and 5 items in total across these types.
        Assert.InRange(total, 1, 5);
        Assert.Contains(TestGame.Shown.Skip(shown), line => line.StartsWith("[notification] ") && found.Any(item => line.Contains(item + " : ")));
        // The shelf, sunk during the search, stands at its old place again and the player is
        // unfrozen.
        Assert.Equal(new Vector3(500, 500, 0), shelf.Position);
        Assert.False(Player.IsPositionFrozen);
        Assert.Equal(WeaponHash.Bat, Player.Weapons.Current.Hash);

        shown = TestGame.Shown.Count;
        // 1000000 ms after the search no prompt shows; 200000 ms more, about twenty minutes in
        // all, the aisle can be searched again.
        TestGame.Do("wait 1000000");
        Assert.DoesNotContain("[help] Press  ~INPUT_CONTEXT~to loot aisle", TestGame.Shown.Skip(shown));
        TestGame.Do("wait 200000");
        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to loot aisle", TestGame.Shown.Skip(shown));
        shelf.Delete();
    }

    [Fact]
    public void AShopAisleSearchedWhileThePlayerIsKnockedAwayIsStillTheOneSunkAndRaised()
    {
        Prop shelf = World.CreateProp(new Model(0x0B18AA09), new Vector3(500, 500, 0), false, false);
        Player.Position = shelf.Position + new Vector3(1, 0, 0);
        TestGame.Do("", "Context");
        // Up to 100 frames until the search reaches Loop1.
        for (int i = 0; i < 100 && Environment.aisleState != Environment.AnimState.Loop1; i++) TestGame.Do("");
        // A zombie's blow knocks the player 3 m back from the shelf before the search ends.
        Player.Position = shelf.Position + new Vector3(3, 0, 0);
        TestGame.Do("wait 3000");

        // The search still ends and the shelf it moved is put back, though the player now stands 3
        // m away.
        Assert.Equal(Environment.AnimState.None, Environment.aisleState);
        Assert.Equal(new Vector3(500, 500, 0), shelf.Position);
        shelf.Delete();
    }

    [Fact]
    public void ALootAppearsAroundThePlayerEveryNinetySecondsAndIsPickedUp()
    {
        // Ninety seconds from the start, with the player still at the origin.
        TestGame.Do("wait 90000");
        var loot = Environment.TemporalLoots.OrderBy(t => t.SpawnedTime).Last();
        Assert.InRange(Game.GameTime - loot.SpawnedTime, 0, 90000);
        // Spawned between 50 and 90 m from the player, measured on the ground plane.
        Assert.InRange(loot.Prop.Position.DistanceTo2D(Vector3.Zero), 50, 90);
        Assert.Equal("Loot", loot.Prop.AttachedBlip.Name);

        Items[loot.LootType].Count = 0;
        Player.Position = loot.Prop.Position + new Vector3(1, 0, 0);
        int shown = TestGame.Shown.Count;
        TestGame.Do("", "Context", "wait 1000");

        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to loot", TestGame.Shown.Skip(shown));
        // The notification and the backpack both show the loot's own Count.
        Assert.Contains("[notification] " + loot.LootType + " : " + loot.Count, TestGame.Shown.Skip(shown));
        Assert.Equal(loot.Count, Items[loot.LootType].Count);
        Assert.False(loot.Prop.Exists());
        // Picking up removes both the prop and the entry in TemporalLoots.
        Assert.DoesNotContain(loot, Environment.TemporalLoots);
    }

    /// <summary>
    /// Clears the broken cars left elsewhere (the game would have removed them far away), waits for
    /// a new one around the player and walks the player to its open hood.
    /// </summary>
    static Vehicle WalkToANewBrokenVehicle()
    {
        // Copied with ToList before deleting, so the loop doesn't walk a list the deletes may
        // change.
        foreach (var v in RandomVehicles.RandomBrokenVehicles.ToList()) v.Delete();
        // 181000 ms is just over three minutes, then one frame for the new car to be listed.
        TestGame.Do("wait 181000", "");
        Vehicle car = RandomVehicles.RandomBrokenVehicles.Last();
        Assert.InRange(car.Position.DistanceTo2D(Player.Position), 80, 90);
        Assert.Equal("Broken vehicle", car.AttachedBlip.Name);
        // 1.5 m along the car's forward vector puts the player at its front.
        Player.Position = car.Position + car.ForwardVector * 1.5f;
        return car;
    }

    [Fact]
    public void ABrokenVehicleAppearsAroundThePlayerAndIsDismantledForItsParts()
    {
        Vehicle car = WalkToANewBrokenVehicle();
        // Parts are the backpack items whose description mentions broken vehicles.
        var parts = Items.Where(i => i.Value.Description.Contains("broken vehicles")).Select(i => i.Key).ToList();
        Assert.Contains("Vehicle parts", parts);
        foreach (var part in parts) Items[part].Count = 0;
        int shown = TestGame.Shown.Count;

        // SpecialAbilitySecondary dismantles, and one second lets it finish.
        TestGame.Do("", "SpecialAbilitySecondary", "wait 1000");
        Assert.Contains(TestGame.Shown.Skip(shown), line => line.StartsWith("[help] ") && line.Contains("to dismantle the vehicle"));
        Assert.All(parts, part => Assert.InRange(Items[part].Count, 0, 1));
        // Each part found gives one, and the notification lists found parts as "name : 1" lines in
        // dictionary order; with none found no notification is checked.
        string found = string.Concat(parts.Where(part => Items[part].Count == 1).Select(part => part + " : 1\n"));
        if (found != "") Assert.Contains("[notification] " + found, TestGame.Shown.Skip(shown));
        // Dismantled cars leave the list and lose their blip.
        Assert.DoesNotContain(car, RandomVehicles.RandomBrokenVehicles);
        Assert.Null(car.AttachedBlip);
    }

    [Fact]
    public void RepairingABrokenVehicleTakesAKitUnlessThePlayerMovesAway()
    {
        Vehicle car = WalkToANewBrokenVehicle();
        World.CreateVehicle(car.Model, car.Position + car.ForwardVector * 60); // another car on the hood's line
        // A single kit, so its use shows as the count dropping to 0.
        Items["Vehicle repair kit"].Count = 1;

        TestGame.Do("", "Context", "wait 1000");
        Assert.True(Player.IsPositionFrozen);
        // Holding forward for 100 ms stops the repair: the kit is kept, the player unfrozen and
        // the engine still at 0.
        TestGame.Do("hold MoveUpOnly 100");
        Assert.Equal(1, Items["Vehicle repair kit"].Count);
        Assert.False(Player.IsPositionFrozen);
        Assert.Equal(0, car.EngineHealth);

        Player.Position = car.Position + car.ForwardVector * 1.5f;
        // Six seconds let a repair finish: the kit is used, the engine at 1000, and the car no
        // longer listed as broken.
        TestGame.Do("", "Context", "wait 6000");
        Assert.Equal(0, Items["Vehicle repair kit"].Count);
        Assert.Equal(1000, car.EngineHealth);
        Assert.False(Player.IsPositionFrozen);
        Assert.DoesNotContain(car, RandomVehicles.RandomBrokenVehicles);
    }

    [Fact]
    public void AnActiveEventEndsAtItsNextRollOnlyOnceThePlayerIsAway()
    {
        var crash = Script<Events>().events.Where(e => e.eventType == Events.EventType.CrashedCargo).OrderBy(e => e.SpawnedTime + e.Interval).First();
        using (new RiggedRandom((min, max) => min == 0 && max == 101 ? 0 : (int?)null))
            WaitUntilDue(crash);
        Player.Position = crash.Position;
        // With the player at the event, its next roll leaves it active.
        WaitUntilDue(crash);
        Assert.True(crash.isActive);

        Player.Position = crash.Position + new Vector3(500, 0, 0);
        // Taken now so its deletion can be checked after the event ends.
        Prop crate = crash.Lootables[0].Prop;
        // 500 m away, the event stays up to its next roll and ends at it, taking its blip and
        // crate.
        TestGame.Do("wait " + (crash.Interval - 1000));
        Assert.True(crash.isActive);
        WaitUntilDue(crash);
        Assert.False(crash.isActive);
        Assert.Null(crash.EventBlip);
        Assert.False(crate.Exists());
    }

    [Fact]
    public void OnGrassTheLootThatAppearsIsATreeGivingThreeWood()
    {
        // A fixed ground material for the spawn check; finally restores the default so later tests
        // don't see it.
        World.GroundMaterial = (MaterialHash)1333033863;
        try
        {
            // 70 on the 0–100 roll, held for the whole 90 seconds.
            using (new RiggedRandom((min, max) => min == 0 && max == 101 ? 70 : (int?)null))
                TestGame.Do("wait 90000");
        }
        finally { World.GroundMaterial = default(MaterialHash); }
        var tree = Environment.TemporalLoots.OrderBy(t => t.SpawnedTime).Last();
        Assert.InRange(Game.GameTime - tree.SpawnedTime, 0, 90000);
        // In the Xmas season the spawn is an XmasTree, otherwise a Tree.
        Assert.Equal(DracarysModHelper.CurrentSeason == DracarysModHelper.SeasonType.Xmas ? Environment.SpawnType.XmasTree : Environment.SpawnType.Tree, tree.SpawnType);
        Assert.Equal("Wood", tree.LootType);
        Assert.Equal(3, tree.Count);
        // The tree gives 3 Wood and is frozen in place.
        Assert.True(tree.Prop.IsPositionFrozen);
    }

    [Fact]
    public void EveryWeaponADealerOrACrateGivesHasADisplayName()
    {
        // Each weapon's ToString must be a key in ConvertedToDisplay, and the weapon name is the
        // failure message.
        Assert.All(Events.DealerWeapons, weapon => Assert.True(Events.ConvertedToDisplay.ContainsKey(weapon.ToString()), weapon.ToString()));
    }
}
