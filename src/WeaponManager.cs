using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Native;
using Newtonsoft.Json;
using Resurrection;
using Zombimod;

/// <summary>
/// Keeps the player's weapons in JsonDatas.ZombiModDatas.Weapons, one entry per weapon name in
/// the bucket of its weapon group, and gives them back to a new or respawned player ped.
/// </summary>
public static class WeaponManager
{
    public enum AddType
    {
        Durability,
        Silencer,
        Flashlight
    }

    /// <summary>
    /// One-shot request queued by the gunsmith bench. The next SaveJsonWeapons adds Amount to the
    /// chosen wear of that weapon and clears CanAdd.
    /// </summary>
    public class DurabilityAdd
    {
        public WeaponHash WeaponHash { get; set; }
        public bool CanAdd { get; set; } = false;
        public AddType addType { get; set; } = AddType.Durability;
        public int Amount { get; set; } = 0;
    }

    public static DurabilityAdd durabilityAdd = new DurabilityAdd();

    public static bool WeaponsDurabilitiesEnabled => JsonDatas.ZombiModDatas.Settings.EnableWeaponsDurabilities;

    private static readonly WeaponHash[] AllWeapons = (WeaponHash[])Enum.GetValues(typeof(WeaponHash));

    /// <summary>
    /// Wear per round fired (weapon and suppressor) and per second of flashlight: the rates of the
    /// drone's pistol and light.
    /// </summary>
    private const float ShotWear = 5f, LightWear = .05f;

    /// <summary>
    /// Bench class of each component of the gunsmith catalogue by hash, so a fitted suppressor or
    /// flashlight is told as the bench tells it.
    /// </summary>
    private static readonly Dictionary<uint, GunsmithType> ComponentTypes = typeof(GunsmithDatas).GetProperties()
        .SelectMany(p => ((Dictionary<string, GunsmithWeaponDatas>)p.GetValue(Embeddedjsons.GunsmithDatas)).Values)
        .SelectMany(w => w.Components).GroupBy(c => c.Value.Hash)
        .ToDictionary(g => g.Key, g => GunsmithMenu.Get_GB_Type(GB_Types.Component, g.First().Key));

    /// <summary>
    /// False until the saved weapons were given back once. A fresh ped holds none of them, so
    /// saving before that would wipe the file's weapons.
    /// </summary>
    private static bool Loaded = false;

    private static IEnumerable<Dictionary<string, WeaponData>> Categories
    {
        get
        {
            WeaponsData w = JsonDatas.ZombiModDatas.Weapons;
            return new[] { w.Melee, w.Pistol, w.SMG, w.Rifle, w.Shotgun, w.Sniper, w.Heavy, w.Thrown };
        }
    }

    /// <summary>
    /// Bucket of a weapon group; null for groups that are not saved (unarmed, parachute...).
    /// </summary>
    private static Dictionary<string, WeaponData> GetCategory(WeaponGroup group)
    {
        WeaponsData w = JsonDatas.ZombiModDatas.Weapons;
        switch (group)
        {
            case WeaponGroup.Melee:
                return w.Melee;
            case WeaponGroup.Pistol:
            case WeaponGroup.Stungun:
                return w.Pistol;
            case WeaponGroup.SMG:
                return w.SMG;
            case WeaponGroup.AssaultRifle:
            case WeaponGroup.MG:
                return w.Rifle;
            case WeaponGroup.Shotgun:
                return w.Shotgun;
            case WeaponGroup.Sniper:
                return w.Sniper;
            case WeaponGroup.Heavy:
                return w.Heavy;
            case WeaponGroup.Thrown:
            case WeaponGroup.PetrolCan:
            case WeaponGroup.FireExtinguisher:
                return w.Thrown;
            default:
                return null;
        }
    }

    /// <summary>
    /// Runs every tick. Weapons still held keep their saved wear; new ones get a fresh entry and
    /// dropped ones lose theirs. With durabilities on, use wears the weapon in hand: a weapon at 0
    /// breaks and is taken away, a worn-out suppressor or flashlight comes off. The file is written
    /// only when the weapon list, a component, a tint or a wear value changed: ammo is updated in
    /// memory and reaches the file with the next save.
    /// </summary>
    public static void SaveJsonWeapons()
    {
        // While the player ped is being swapped it holds none of the saved weapons.
        if (!Loaded || !PlayerJson.ChangedSuccessfully) return;

        Ped player = DracarysModHelper.player;
        bool changed = false;
        var held = new HashSet<string>();
        foreach (WeaponHash hash in AllWeapons)
        {
            if (!player.Weapons.HasWeapon(hash)) continue;
            Weapon weapon = player.Weapons[hash];
            var category = GetCategory(weapon.Group);
            if (category == null) continue;

            string name = hash.ToString();
            held.Add(name);
            if (!category.TryGetValue(name, out WeaponData data))
            {
                data = new WeaponData();
                category[name] = data;
                changed = true;
            }

            // Rounds fired by the weapon in hand since the last tick. Weapons sharing its ammo lose
            // the same count without firing, and more ammo (a pickup) is no shot.
            bool inHand = hash == player.Weapons.Current.Hash;
            int fired = inHand ? Math.Max(data.Ammo - weapon.Ammo, 0) : 0;
            data.Ammo = weapon.Ammo;

            // Thrown weapons and cans are spent rather than worn.
            if (WeaponsDurabilitiesEnabled && category != JsonDatas.ZombiModDatas.Weapons.Thrown)
            {
                data.Durability -= fired * ShotWear;
                changed |= fired > 0;
                foreach (var component in weapon.Components)
                {
                    if (!component.Active || !ComponentTypes.TryGetValue((uint)component.ComponentHash, out GunsmithType type)) continue;
                    if (type == GunsmithType.Suppressor && fired > 0)
                        component.Active = (data.Silencer -= fired * ShotWear) > 0;
                    else if (type == GunsmithType.Flashlight && inHand && Function.Call<bool>(Hash.IS_FLASH_LIGHT_ON, player))
                    {
                        component.Active = (data.Flashlight -= LightWear * Game.LastFrameTime) > 0;
                        changed = true;
                    }
                }
                if (data.Durability <= 0)
                {
                    // Broken: its entry goes below with those of the weapons no longer held.
                    player.Weapons.Remove(hash);
                    held.Remove(name);
                    continue;
                }
            }

            int tint = (int)weapon.Tint;
            if (data.Tint != tint)
            {
                data.Tint = tint;
                changed = true;
            }

            // Active components with their camo tint (-1 when the component has none).
            var components = new Dictionary<uint, int>();
            foreach (var component in weapon.Components)
            {
                if (component.Active)
                    components[(uint)component.ComponentHash] = Function.Call<int>(Hash.GET_PED_WEAPON_COMPONENT_TINT_INDEX, player, hash, component.ComponentHash);
            }
            if (components.Count != data.Components.Count || components.Any(c => !data.Components.TryGetValue(c.Key, out int t) || t != c.Value))
            {
                data.Components = components;
                changed = true;
            }

            if (durabilityAdd.CanAdd && durabilityAdd.WeaponHash == hash)
            {
                switch (durabilityAdd.addType)
                {
                    case AddType.Durability:
                        data.Durability = DracarysModHelper.Clamp(data.Durability + durabilityAdd.Amount, 0, 100);
                        break;
                    case AddType.Silencer:
                        data.Silencer = DracarysModHelper.Clamp(data.Silencer + durabilityAdd.Amount, 0, 100);
                        break;
                    case AddType.Flashlight:
                        data.Flashlight = DracarysModHelper.Clamp(data.Flashlight + durabilityAdd.Amount, 0, 100);
                        break;
                }
                durabilityAdd.CanAdd = false;
                changed = true;
            }
        }
        // A request for a weapon the player no longer holds is dropped.
        durabilityAdd.CanAdd = false;

        foreach (var category in Categories)
        {
            foreach (string name in category.Keys.Where(k => !held.Contains(k)).ToList())
            {
                category.Remove(name);
                changed = true;
            }
        }

        if (changed) JsonDatas.SaveJson();
    }

    /// <summary>
    /// Replaces the player ped's weapons with the saved ones, with their ammo, components and
    /// tints. Called after a model change or respawn and by "Reload from json".
    /// </summary>
    public static void LoadJsonWeapons()
    {
        Ped player = DracarysModHelper.player;
        player.Weapons.RemoveAll();
        foreach (var category in Categories)
        {
            foreach (var saved in category)
            {
                if (!Enum.TryParse(saved.Key, out WeaponHash hash)) continue;
                Weapon weapon = player.Weapons.Give(hash, saved.Value.Ammo, false, true);
                // Weapons of one ammo type share their ammo, so it is set rather than added.
                weapon.Ammo = saved.Value.Ammo;
                foreach (var component in saved.Value.Components)
                {
                    weapon.Components[(WeaponComponentHash)component.Key].Active = true;
                    if (component.Value != -1)
                        Function.Call(Hash.SET_PED_WEAPON_COMPONENT_TINT_INDEX, player, hash, component.Key, component.Value);
                }
                Function.Call(Hash.SET_PED_WEAPON_TINT_INDEX, player, hash, saved.Value.Tint);
            }
        }
        Loaded = true;
    }
}

/// <summary>
/// Saved state of one weapon of the player. Wear values go from 0 to 100.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class WeaponData
{
    [JsonProperty]
    public float Durability { get; set; } = 100f;

    /// <summary>
    /// Suppressor wear, filled to 100 when the bench fits one.
    /// </summary>
    [JsonProperty]
    public float Silencer { get; set; } = 0f;

    /// <summary>
    /// Flashlight wear, filled to 100 when the bench fits one.
    /// </summary>
    [JsonProperty]
    public float Flashlight { get; set; } = 0f;

    [JsonProperty]
    public int Ammo { get; set; } = 0;

    [JsonProperty]
    public int Tint { get; set; } = 0;

    /// <summary>
    /// Active components by component hash, with their camo tint index or -1.
    /// </summary>
    [JsonProperty]
    public Dictionary<uint, int> Components { get; set; } = new Dictionary<uint, int>();
}
