using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using PedConfig = Z_Settings.PedConfig;
using Z_type = Z_Settings.Z_type;

/// <summary>
/// The zombie layer: while the mod is on, keeps up to ZombieDensity x ZombieDensityMultiplier
/// living zombies around the player and tracks them in zombies for looting.
/// </summary>
public class Zombies : Script
{
    /// <summary>
    /// The mod's master switch ("Enable Mod").
    /// </summary>
    public static bool IsZombiesEnabled => JsonDatas.ZombiModDatas.Settings.EnableZombies;

    public static List<PedConfig> zombies = new List<PedConfig>();

    public Zombies()
    {
        Tick += OnTick;
    }

    /// <summary>
    /// Called after "Enable Mod" changed. Turning the mod off removes every zombie made here;
    /// turning it on lets the tick spawn them again.
    /// </summary>
    public static void ToggleMod()
    {
        if (IsZombiesEnabled) return;
        foreach (PedConfig zombie in zombies)
        {
            if (zombie.ped.Exists()) zombie.ped.Delete();
        }
        zombies.Clear();
    }

    void OnTick(object sender, EventArgs e)
    {
        if (!IsZombiesEnabled) return;

        foreach (PedConfig zombie in zombies.ToList())
        {
            // Same rule as RandomPeds' cleanup: 150 m range, and dead bodies go once more than
            // ten are lying around.
            if (zombie.ped.Exists() && (zombie.ped.IsDead && zombies.Count(z => z.ped.Exists() && z.ped.IsDead) > 10 || DracarysModHelper.Dist(DracarysModHelper.player, zombie.ped) > 150))
            {
                zombie.ped.IsPersistent = false;
                zombie.ped.Delete();
            }
            if (!zombie.ped.Exists())
            {
                zombies.Remove(zombie);
                continue;
            }

            if (zombie.ped.IsAlive && JsonDatas.ZombiModDatas.Settings.EnableZombiesBlips)
            {
                if (zombie.ped.AttachedBlip == null)
                {
                    var blip = zombie.ped.AddBlip();
                    blip.Sprite = BlipSprite.Standard;
                    blip.Color = BlipColor.Red;
                    blip.Scale = 0.7f;
                    blip.Name = "Zombie";
                }
            }
            else if (zombie.ped.AttachedBlip != null)
            {
                zombie.ped.AttachedBlip.Delete();
            }
        }

        int max = (int)(JsonDatas.ZombiModDatas.Settings.ZombieDensity * JsonDatas.ZombiModDatas.Settings.ZombieDensityMultiplier);
        if (zombies.Count(z => z.ped.IsAlive) < max)
        {
            SpawnZombie();
        }
    }

    /// <summary>
    /// Creates one zombie 50 to 100 m from the player, inside the 150 m range it is kept in.
    /// </summary>
    private void SpawnZombie()
    {
        Vector3 pos = DracarysModHelper.GetRandomSpawnPositionAroundPed(DracarysModHelper.player, 50, 100, DracarysModHelper.RandomPosType.RoadOrGround);
        if (pos == Vector3.Zero) return;
        pos = DracarysModHelper.GetGroundOfPosition(pos);
        if (pos == Vector3.Zero) return;

        Ped ped = World.CreateRandomPed(pos);
        if (ped == null) return;
        // Animals are not zombies; the next tick tries again.
        if (!ped.IsHuman)
        {
            ped.Delete();
            return;
        }
        ped.RelationshipGroup = RelationShips.ZombieGroup;

        var DefaultPedConfig = JsonDatas.ZombiModDatas.Settings.PedsConfig.FirstOrDefault(x => x.pedType == Z_type.Zombie);
        PedConfig pedConfig = new PedConfig
        {
            ped = ped,
            pedType = Z_type.Zombie,
            Health = DefaultPedConfig.Health,
            LootableItems = DefaultPedConfig.LootableItems,
            isLooted = false
        };

        ped.IsPersistent = true;
        ped.Money = 0;
        ped.Weapons.RemoveAll();
        ped.Health = pedConfig.Health;
        // The perception settings that "Enable zombies blips" reapplies to live zombies.
        bool blips = JsonDatas.ZombiModDatas.Settings.EnableZombiesBlips;
        Function.Call(Hash.SET_PED_TARGET_LOSS_RESPONSE, ped, blips);
        Function.Call(Hash.SET_PED_HIGHLY_PERCEPTIVE, ped, blips);
        Function.Call(Hash.SET_PED_SEEING_RANGE, ped, 300f);
        Function.Call(Hash.SET_PED_HEARING_RANGE, ped, 300f);

        zombies.Add(pedConfig);
    }
}
