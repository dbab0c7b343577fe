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
    static Ped Player => Game.Player.Character;
    static System.Collections.Generic.Dictionary<string, Zombimod.BackpackItemData> Items => JsonDatas.ZombiModDatas.Player.Backpack.Items;
    static T Script<T>() => TestGame.Host.Scripts.OfType<T>().Single();

    /// <summary>The mod's shared random generator with some draws fixed: rig(min, max) gives the value, or null to draw.</summary>
    sealed class RiggedRandom : Random, IDisposable
    {
        readonly Random saved = DracarysModHelper.rand;
        readonly Func<int, int, int?> rig;
        public RiggedRandom(Func<int, int, int?> rig) { this.rig = rig; DracarysModHelper.rand = this; }
        public override int Next(int minValue, int maxValue) => rig(minValue, maxValue) ?? base.Next(minValue, maxValue);
        public void Dispose() => DracarysModHelper.rand = saved;
    }

    /// <summary>No menu, the mod on, no world event active, and the player on foot at the origin.</summary>
    static void Start()
    {
        TestGame.Do("");
        TestGame.CloseMenus();
        JsonDatas.ZombiModDatas.Settings.EnableZombies = true;
        foreach (var ev in Script<Events>().events) Function.Call(Hash.REMOVE_IPL, ev.Name);
        Player.Position = Vector3.Zero;
        TestGame.Do("");
    }

    /// <summary>Lets time run until the event is due for its next roll, and one frame more.</summary>
    static void WaitUntilDue(Events.Event ev) => TestGame.Do("wait " + (ev.SpawnedTime + ev.Interval - Game.GameTime), "");

    [Fact]
    public void ACrashedCargoAppearsOnItsIntervalAndItsCrateIsLootedWithContext()
    {
        Start();
        var crash = Script<Events>().events.Where(e => e.eventType == Events.EventType.CrashedCargo).OrderBy(e => e.SpawnedTime + e.Interval).First();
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

        Assert.Contains("[help] Press  ~INPUT_CONTEXT~to loot", TestGame.Shown.Skip(shown));
        Assert.True(loot.isLooted);
        Assert.Equal(4, Items["Metal"].Count);
        Assert.Contains("[notification] Metal : 4\n", TestGame.Shown.Skip(shown));
        Assert.Equal(Events.LootState.None, Script<Events>().lootState);
    }
}
