using System.Collections.Generic;
using GTA;
using Newtonsoft.Json;

/// <summary>
/// Types behind the "Settings" part of the save file and the peds the mod tracks.
/// </summary>
public static class Z_Settings
{
    /// <summary>
    /// Options of Mod Settings, saved under "Settings". The JSON keys are the property names.
    /// </summary>
    public class Settings
    {
        public bool EnableZombies { get; set; } = true;
        public bool EnableZombiesBlips { get; set; } = true;
        /// <summary>
        /// Max zombies at the same time, 0 to 50; the menu uses it as the list index.
        /// </summary>
        public int ZombieDensity { get; set; } = 20;
        /// <summary>
        /// 0 to 1 in 0.1 steps; the zombie cap is ZombieDensity times this.
        /// </summary>
        public float ZombieDensityMultiplier { get; set; } = 1f;
        public bool EnableRandomSurvivors { get; set; } = true;
        public bool EnableRandomAnimals { get; set; } = true;
        public bool EnableHungerThirst { get; set; } = true;
        public bool EnableStamina { get; set; } = true;
        public bool EnableFuelSystem { get; set; } = true;
        public float ConsumptionMultiplier { get; set; } = 1f;
        public float RefuelSpeed { get; set; } = 1f;
        public bool EnableWeaponsDurabilities { get; set; } = true;
        public float HelpMessageOffsetX { get; set; } = 0f;
        public float HelpMessageOffsetY { get; set; } = 0f;
        /// <summary>
        /// Keys name with optional "SHIFT+", "CTRL+" or "ALT+", e.g. "CTRL+F5". Never null.
        /// </summary>
        public string MenuKey { get; set; } = "F5";
        /// <summary>
        /// Health and loot per ped type; animals have one entry per animal name in Type. Starts
        /// empty because Json.NET adds the file's entries to the existing list.
        /// </summary>
        public List<PedConfig> PedsConfig { get; set; } = new List<PedConfig>();
    }

    /// <summary>
    /// Saved as a number (pedType), so the order must not change.
    /// </summary>
    public enum Z_type
    {
        Zombie,
        Survivor,
        Bodyguard,
        Dealer,
        CargobobDriver,
        Animal
    }

    /// <summary>
    /// A tracked ped at runtime, and a health and loot entry of Settings.PedsConfig in the file.
    /// </summary>
    public class PedConfig
    {
        [JsonIgnore]
        public Ped ped { get; set; }
        public Z_type pedType { get; set; }
        public bool isLooted { get; set; } = false;
        public int Health { get; set; } = 200;
        public List<LootItem> LootableItems { get; set; } = new List<LootItem>();
        [JsonIgnore]
        public AnimalData Animal { get; set; }
        /// <summary>
        /// Animal name, for the entries of animals.
        /// </summary>
        public string Type { get; set; }

        public PedConfig()
        {
        }
    }

    /// <summary>
    /// One loot line: Count rolls of Chance percent, each success giving 1 to Count of the
    /// backpack item ressourceType.
    /// </summary>
    public class LootItem
    {
        public string ressourceType { get; set; }
        public int Count { get; set; }
        public int Chance { get; set; }
    }
}
