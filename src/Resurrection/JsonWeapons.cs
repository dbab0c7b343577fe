/*
 * Describes the gunsmith weapon catalogue as a JSON tree, grouped into categories, then weapons,
 * then components, camos and tints. Under OptIn, only the hashes, descriptions and indices are
 * serialized. The LemonUI menus and items on each object are created fresh with every instance.
 */
using GTA;
using GTA.Native;
using LemonUI;
using LemonUI.Elements;
using LemonUI.Menus;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace Resurrection
{
    /// <summary>
    /// Each category maps weapon names to their data and starts empty, so a missing category in the
    /// JSON leaves an empty dictionary instead of null.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GunsmithDatas
    {
        [JsonProperty]
        public Dictionary<string, GunsmithWeaponDatas> Melee { get; set; } = new Dictionary<string, GunsmithWeaponDatas>();
        [JsonProperty]
        public Dictionary<string, GunsmithWeaponDatas> Pistols { get; set; } = new Dictionary<string, GunsmithWeaponDatas>();
        [JsonProperty]
        public Dictionary<string, GunsmithWeaponDatas> SMGs { get; set; } = new Dictionary<string, GunsmithWeaponDatas>();
        [JsonProperty]
        public Dictionary<string, GunsmithWeaponDatas> Rifles { get; set; } = new Dictionary<string, GunsmithWeaponDatas>();
        [JsonProperty]
        public Dictionary<string, GunsmithWeaponDatas> MGs { get; set; } = new Dictionary<string, GunsmithWeaponDatas>();
        [JsonProperty]
        public Dictionary<string, GunsmithWeaponDatas> Shotguns { get; set; } = new Dictionary<string, GunsmithWeaponDatas>();
        [JsonProperty]
        public Dictionary<string, GunsmithWeaponDatas> Snipers { get; set; } = new Dictionary<string, GunsmithWeaponDatas>();
        [JsonProperty]
        public Dictionary<string, GunsmithWeaponDatas> Heavy { get; set; } = new Dictionary<string, GunsmithWeaponDatas>();
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class GunsmithWeaponDatas
    {
        [JsonProperty]
        public uint Hash { get; set; } = 0;
        [JsonProperty]
        public Dictionary<string, GunsmithComponent> Components { get; set; } = new Dictionary<string, GunsmithComponent>();
        [JsonProperty]
        public Dictionary<string, GunsmithCamo> Camos { get; set; } = new Dictionary<string, GunsmithCamo>();
        [JsonProperty]
        public List<GunsmithTint> Tints { get; set; } = new List<GunsmithTint>();
        /// <summary>
        /// These menu and item properties lack [JsonProperty], so loading from JSON builds new,
        /// empty LemonUI objects for every weapon.
        /// </summary>
        public NativeItem g_durability { get; set; } = new NativeItem("Increase Durability");
        public NativeItem g_craftAmmo { get; set; } = new NativeItem("Craft Ammo");
        public NativeMenu g_weap { get; set; } = new NativeMenu("Gunsmith bench");
        public NativeMenu g_comps { get; set; } = new NativeMenu("Gunsmith bench");
        public NativeMenu g_camos { get; set; } = new NativeMenu("Gunsmith bench");
        public NativeMenu g_camotints { get; set; } = new NativeMenu("Gunsmith bench");
        public NativeMenu g_tints { get; set; } = new NativeMenu("Gunsmith bench");
        /// <summary>
        /// Not serialized, so it starts empty after every load.
        /// </summary>
        public Dictionary<string, int> Cost { get; set; } = new Dictionary<string, int>();
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class GunsmithComponent
    {
        public NativeItem g_comp { get; set; } = new NativeItem("Gunsmith bench");
        [JsonProperty]
        public uint Hash { get; set; } = 0;
        [JsonProperty]
        public string Description { get; set; } = null;
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class GunsmithCamo
    {
        public NativeItem g_camo { get; set; } = new NativeItem("Gunsmith bench");
        [JsonProperty]
        public uint Hash { get; set; } = 0;
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class GunsmithTint
    {
        public NativeItem g_tint { get; set; } = new NativeItem("Gunsmith bench");
        [JsonProperty]
        public int Index { get; set; } = 0;
        [JsonProperty]
        public string Description { get; set; } = null;
    }

    /// <summary>
    /// Has no JSON attributes; it pairs a menu item with the bench type it belongs to, which
    /// defaults to Component.
    /// </summary>
    public class GunsmithCosts
    {
        public NativeItem MenuItem { get; set; } = null;
        public GB_Types GB_Type { get; set; } = GB_Types.Component;
    }
}
