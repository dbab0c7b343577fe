/*
 * Keeps the mod's saved state in one shared object, ZombiModDatas, which is read from
 * scripts/Zombimod.json when the class is first used and written back by SaveJson. LoadJson reads
 * the file again but keeps the vehicles, bodyguards, placed crafts, drone prop and random ped list
 * that are already in play. The backpack helpers read and change item counts, clamping them to a
 * limit set by the backpack level. AddRemoveLoot saves after every change.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;
using System.Xml;
using static Z_Settings;

/// <summary>
/// Only members marked JsonProperty are read and written, so the static fields below never go into
/// the file.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class JsonDatas
{
    [JsonProperty]
    public Settings Settings { get; set; } = new Settings();

    [JsonProperty]
    public PlayerDatas Player { get; set; } = new PlayerDatas();

    /// <summary>
    /// SaveJson ignores nulls, so no Quadcopter key is written until a drone exists.
    /// </summary>
    [JsonProperty]
    public Quadcopter Quadcopter { get; set; } = null;

    [JsonProperty]
    public List<JsonVehicle> Vehicles { get; set; } = new List<JsonVehicle>();

    [JsonProperty]
    public List<BodyguardConfig> Bodyguards { get; set; } = new List<BodyguardConfig>();

    [JsonProperty]
    public WeaponsData Weapons { get; set; } = new WeaponsData();

    [JsonProperty]
    public List<PlacedCraftData> PlacedCrafts { get; set; } = new List<PlacedCraftData>();

    public static string jsonPath = "scripts/Zombimod.json";
    /// <summary>
    /// Static fields initialize in the order they are written, so jsonPath must stay above these
    /// two lines. A missing or unreadable file throws while the type initializes.
    /// </summary>
    public static string jsonContent = File.ReadAllText(jsonPath);
    public static JsonDatas ZombiModDatas = JsonConvert.DeserializeObject<JsonDatas>(jsonContent);

    /// <summary>
    /// GetSourceName turns a member's number into a position in Backpack.Items, so each member's
    /// place here must match its key's place there.
    /// </summary>
    public enum SourceType
    {
        //Craftable Loots
        Bottle,
        Matches,
        Cloth,
        Plastic,
        Alcohol,
        Electronic,
        Metal,
        WeaponParts,
        Paint,
        Wood,
        RawFood,
        Water,
        VehicleParts,

        //Other Items
        Bandage,
        Armor,
        Battery,
        Flashlight,
        Knife,
        VehicleRepairKit,
        CleanWater,
        JunkFood,
        Molotov,
        CookedFood,
        Silencer,

        //Placeable Items
        Barrier,
        Campfire,
        Wall,
        Door,
        Floor,
        Gate,
        Sandbox,
        Storage,
        Tent,
        Workbench,
        GunsmithBench,
        QuadcopterTable
    }

    public static void SaveJson()
    {
        try
        {
            // Objects that refer back to themselves are skipped instead of throwing, and null
            // properties are left out of the file.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore
            };

            string json = JsonConvert.SerializeObject(
                ZombiModDatas,
                Newtonsoft.Json.Formatting.Indented,
                settings
            );

            File.WriteAllText(jsonPath, json);
        }
        catch (Exception ex)
        {
            // A failed save is only logged, and nothing reports the failure to the caller.
            Debug.WriteLine("Erreur lors de la sauvegarde du JSON : " + ex.Message);
        }
    }

    public static void LoadJson()
    {
        try
        {
            var backupBodyguards = ZombiModDatas.Bodyguards.ToList();
            var backupVehicles = ZombiModDatas.Vehicles.ToList();
            var backupPlacedCrafts = ZombiModDatas.PlacedCrafts.ToList();
            // Capture live in-game references before deserializing, because a fresh object from
            // disk would replace them with copies that have no link to spawned entities.
            var backupQuadcopterProp = ZombiModDatas.Quadcopter?.Prop;
            var originalRandomPeds = RandomPeds.randomPeds;

            // An empty file gives null here, and the next line then throws inside the try.
            // ZombiModDatas is still untouched at that point.
            var loaded = JsonConvert.DeserializeObject<JsonDatas>(
                File.ReadAllText(jsonPath)
            );

            // Only vehicles, placed crafts, bodyguards and the drone prop survive a reload;
            // settings, player data and weapons come from disk. The loaded data replaces the data
            // in play only once all of it is set, so a file that can't be read changes nothing.
            loaded.Vehicles = backupVehicles;
            loaded.PlacedCrafts = backupPlacedCrafts;
            if (loaded.Quadcopter != null) loaded.Quadcopter.Prop = backupQuadcopterProp;
            RandomPeds.randomPeds = originalRandomPeds;
            loaded.Bodyguards = backupBodyguards;
            ZombiModDatas = loaded;
        }
        catch (Exception ex)
        {
            Debug.WriteLine("Erreur lors du chargement du JSON : " + ex.Message);
        }
    }

    public static void ReloadAll()
    {
        LoadJson();
        WeaponManager.LoadJsonWeapons();
    }

    public static int GetBackpackMax()
    {
        // For example, level 1 gives 10. Any other level outside 0 to 2 gives 0, which clamps
        // every count to 0.
        switch (ZombiModDatas.Player.Backpack.Level)
        {
            case 0:
                return 5;
            case 1:
                return 10;
            case 2:
                return 15;
            default:
                return 0;
        }
    }

    public static int GetSourceCount(string source)
    {
        // -1 marks an unknown key, which is different from a known item with a count of 0.
        if(!JsonDatas.ZombiModDatas.Player.Backpack.Items.ContainsKey(source))
            return -1;

        // The stored count is corrected as a side effect without saving. For example, 12 becomes 5
        // at level 0.
        JsonDatas.ZombiModDatas.Player.Backpack.Items[source].Count = (int)DracarysModHelper.Clamp(JsonDatas.ZombiModDatas.Player.Backpack.Items[source].Count, 0, GetBackpackMax());

        return JsonDatas.ZombiModDatas.Player.Backpack.Items[source].Count;
    }

    public static string GetSourceName(JsonDatas.SourceType type)
    {
        // A type number at or past the item count makes ElementAt throw.
        return ZombiModDatas.Player.Backpack.Items.ElementAt((int)type).Key;
    }

    /// <summary>
    /// An unknown source throws from the indexer. A negative count reverses the direction of the
    /// change.
    /// </summary>
    public static void AddRemoveLoot(string source, int count, bool Add = true)
    {
        if (Add)
            ZombiModDatas.Player.Backpack.Items[source].Count += count;
        else
            ZombiModDatas.Player.Backpack.Items[source].Count -= count;

        // These limits are the same as GetBackpackMax. Level 1, count 8, adding 5 gives 13, which
        // is clamped to 10.
        int Max = 0;
        switch (ZombiModDatas.Player.Backpack.Level)
        {
            case 0:
                Max = 5;
                break;
            case 1:
                Max = 10;
                break;
            case 2:
                Max = 15;
                break;
            default:
                break;
        }

        ZombiModDatas.Player.Backpack.Items[source].Count = (int)DracarysModHelper.Clamp(ZombiModDatas.Player.Backpack.Items[source].Count, 0, Max);
        // The file is rewritten on every call, even when clamping left the count unchanged.
        SaveJson();
    }
}
