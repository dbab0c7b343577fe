/*
 * Saves the player's weapons on every tick except while the player is respawning after death. Also
 * defines how saved weapons are grouped: eight categories, each a dictionary of WeaponData by
 * string key.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using LemonUI.Menus;
using LemonUI;
using LemonUI.Scaleform;
using LemonUI.Elements;
using Newtonsoft.Json;

public class SaveLoadWeapons : Script
{
    public SaveLoadWeapons()
    {
        Tick += OnTick;
    }
    /// <summary>
    /// While PlayerJson.RespawnAfterDeath is true no save is made, so the last save made before
    /// that is kept.
    /// </summary>
    private void OnTick(object sender, EventArgs e)
    {
        if (PlayerJson.RespawnAfterDeath)
            return;
        WeaponManager.SaveJsonWeapons();
    }
}

[JsonObject(MemberSerialization.OptIn)]
public class WeaponsData
{
    public bool ShouldSerializeWeapons()
    {
        return Melee.Any() || Pistol.Any() || SMG.Any() || Rifle.Any() || Sniper.Any() || Heavy.Any() || Shotgun.Any() || Thrown.Any();
    }
    /// <summary>
    /// Newtonsoft.Json calls ShouldSerialize followed by a property name to decide whether to write
    /// that property, so an empty category is left out of the file.
    /// </summary>
    public bool ShouldSerializeMelee() => Melee.Any();
    public bool ShouldSerializePistol() => Pistol.Any();
    public bool ShouldSerializeSMG() => SMG.Any();
    public bool ShouldSerializeRifle() => Rifle.Any();
    public bool ShouldSerializeShotgun() => Shotgun.Any();
    public bool ShouldSerializeSniper() => Sniper.Any();
    public bool ShouldSerializeHeavy() => Heavy.Any();
    public bool ShouldSerializeThrown() => Thrown.Any();


    [JsonProperty]
    public Dictionary<string, WeaponData> Melee { get; set; } = new Dictionary<string, WeaponData>();

    [JsonProperty]
    public Dictionary<string, WeaponData> Pistol { get; set; } = new Dictionary<string, WeaponData>();

    [JsonProperty]
    public Dictionary<string, WeaponData> SMG { get; set; } = new Dictionary<string, WeaponData>();

    [JsonProperty]
    public Dictionary<string, WeaponData> Rifle { get; set; } = new Dictionary<string, WeaponData>();

    [JsonProperty]
    public Dictionary<string, WeaponData> Shotgun { get; set; } = new Dictionary<string, WeaponData>();

    [JsonProperty]
    public Dictionary<string, WeaponData> Sniper { get; set; } = new Dictionary<string, WeaponData>();

    [JsonProperty]
    public Dictionary<string, WeaponData> Heavy { get; set; } = new Dictionary<string, WeaponData>();

    [JsonProperty]
    public Dictionary<string, WeaponData> Thrown { get; set; } = new Dictionary<string, WeaponData>();
}
