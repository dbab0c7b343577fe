/*
 * Keeps the vehicles the player drives recorded in JSON and restores them when the scripts start.
 * JsonVehicle pairs a live game vehicle with a JsonVehicleData record: SaveCurrent fills the
 * record from the player's current vehicle, LoadVehicle spawns and dresses a vehicle from it, and
 * UpdateVehicle refreshes it. The VehiclesJson script deletes every vehicle in the world, loads
 * each saved entry on its ticks, then builds a menu with Rename and Remove items per entry. After
 * that, each tick adds or refreshes the player's vehicle, drops entries whose vehicle is gone or
 * destroyed, and keeps their map blips in step.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Xml.Linq;
using LemonUI.Menus;
using LemonUI;
using System.Drawing;
using LemonUI.Scaleform;
using LemonUI.Elements;
using Newtonsoft.Json;

/// <summary>
/// Only Data is written to JSON. Vehicle is set by SaveCurrent or LoadVehicle, and AreModDone
/// becomes true once LoadVehicle has applied every saved setting.
/// </summary>
public class JsonVehicle
{
    [JsonIgnore]
    public bool AreModDone { get; set; } = false;

    [JsonIgnore]
    public Vehicle Vehicle { get; set; }

    public JsonVehicleData Data { get; set; } = new JsonVehicleData();

    /// <summary>
    /// Fills Data from the player's current vehicle, so the player must be in one. VehicleMods and
    /// Extras are only added to, so call it on a new JsonVehicle: Dictionary.Add throws on a mod
    /// name already present.
    /// </summary>
    public void SaveCurrent()
    {
        Vehicle = DracarysModHelper.player.CurrentVehicle;
        Data.Plate = Vehicle.Mods.LicensePlate;
        Data.Name = Vehicle.DisplayName;
        Data.Model = Vehicle.Model.ToString();
        Data.Position = Data.V3_ToVehPos(Vehicle.Position);
        Data.Heading = Vehicle.Heading;
        Data.WheelType = (int)Vehicle.Mods.WheelType;
        // Each VehicleModType is stored under its enum name with its installed index, which
        // LoadVehicle parses back by name.
        foreach (var item in Enum.GetValues(typeof(VehicleModType)))
        {
            Data.VehicleMods.Add(item.ToString(), DracarysModHelper.player.CurrentVehicle.Mods[(VehicleModType)item].Index);
        }
        Data.PrimaryColor = (int)Vehicle.Mods.PrimaryColor;
        Data.SecondaryColor = (int)Vehicle.Mods.SecondaryColor;
        Data.PrimaryRGB = Vehicle.Mods.CustomPrimaryColor;
        Data.SecondaryRGB = Vehicle.Mods.CustomSecondaryColor;
        Data.TrimColor = (int)Vehicle.Mods.TrimColor;
        Data.DashboardColor = (int)Vehicle.Mods.DashboardColor;
        Data.RimColor = (int)Vehicle.Mods.RimColor;
        Data.PearlescentColor = (int)Vehicle.Mods.PearlescentColor;
        Data.TireSmokeColor = Vehicle.Mods.TireSmokeColor;
        Data.Turbo = Vehicle.Mods[VehicleToggleModType.Turbo].IsInstalled;
        Data.Xenon = Vehicle.Mods[VehicleToggleModType.XenonHeadlights].IsInstalled;
        Data.XenonColor = Function.Call<int>(Hash.GET_VEHICLE_XENON_LIGHT_COLOR_INDEX, Vehicle);
        Data.NeonsLights.Left = Vehicle.Mods.IsNeonLightsOn(VehicleNeonLight.Left);
        Data.NeonsLights.Right = Vehicle.Mods.IsNeonLightsOn(VehicleNeonLight.Right);
        Data.NeonsLights.Front = Vehicle.Mods.IsNeonLightsOn(VehicleNeonLight.Front);
        Data.NeonsLights.Back = Vehicle.Mods.IsNeonLightsOn(VehicleNeonLight.Back);
        Data.NeonColor = Vehicle.Mods.NeonLightsColor;
        // A vehicle the fuel system does not track yet gets a random level from 5 to 94, since
        // Random.Next excludes its upper bound.
        if (!Fuel.Vehicles.ContainsKey(Vehicle))
        {
            Fuel.Vehicles.Add(Vehicle, DracarysModHelper.rand.Next(5, 95));
        }
        Data.FuelLevel = Fuel.Vehicles[Vehicle];
        Data.EngineHealth = Vehicle.EngineHealth;
        // Only extras 0 to 19 that exist and are switched on are recorded, as their numbers in
        // string form.
        for (int i = 0; i < 20; i++)
        {
            if (Vehicle.ExtraExists(i))
            {
                if (Vehicle.IsExtraOn(i))
                {
                    Data.Extras.Add(i.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Spawns the saved model at the saved position unless a vehicle is already attached, then
    /// applies every saved setting. If the spawn gives null it returns with nothing applied and
    /// AreModDone left false.
    /// </summary>
    public void LoadVehicle()
    {
        if(Vehicle == null)
            Vehicle = World.CreateVehicle(DracarysModHelper.StringToModel(Data.Model), Data.VehPos_To_V3());
        if (Vehicle == null)
            return;
        // The mod kit is installed before any mod index is set, because without it the indices
        // written below do not take.
        Vehicle.Mods.InstallModKit();
        Vehicle.Position = Data.VehPos_To_V3();
        Vehicle.Heading = Data.Heading;
        Vehicle.Mods.LicensePlate = Data.Plate;
        Vehicle.Mods.WheelType = (VehicleWheelType)Data.WheelType;
        foreach (KeyValuePair<string, int> item in Data.VehicleMods)
        {
            // Mod names that no longer parse as a VehicleModType are skipped instead of failing
            // the load.
            if (Enum.TryParse(item.Key, out VehicleModType mod))
            {
                Vehicle.Mods[mod].Index = item.Value;
            }
        }
        Vehicle.Mods.PrimaryColor = (VehicleColor)Data.PrimaryColor;
        Vehicle.Mods.SecondaryColor = (VehicleColor)Data.SecondaryColor;
        Vehicle.Mods.CustomPrimaryColor = Data.PrimaryRGB;
        Vehicle.Mods.CustomSecondaryColor = Data.SecondaryRGB;
        Vehicle.Mods.TrimColor = (VehicleColor)Data.TrimColor;
        Vehicle.Mods.DashboardColor = (VehicleColor)Data.DashboardColor;
        Vehicle.Mods.RimColor = (VehicleColor)Data.RimColor;
        Vehicle.Mods.PearlescentColor = (VehicleColor)Data.PearlescentColor;
        Vehicle.Mods.TireSmokeColor = Data.TireSmokeColor;
        Vehicle.Mods[VehicleToggleModType.Turbo].IsInstalled = Data.Turbo;
        Vehicle.Mods[VehicleToggleModType.XenonHeadlights].IsInstalled = Data.Xenon;
        Function.Call(Hash.SET_VEHICLE_XENON_LIGHT_COLOR_INDEX, Vehicle, Data.XenonColor);
        Vehicle.Mods.SetNeonLightsOn(VehicleNeonLight.Left, Data.NeonsLights.Left);
        Vehicle.Mods.SetNeonLightsOn(VehicleNeonLight.Right, Data.NeonsLights.Right);
        Vehicle.Mods.SetNeonLightsOn(VehicleNeonLight.Front, Data.NeonsLights.Front);
        Vehicle.Mods.SetNeonLightsOn(VehicleNeonLight.Back, Data.NeonsLights.Back);
        Vehicle.Mods.NeonLightsColor = Data.NeonColor;
        // Saved extras are turned on, and ids that are not numbers or do not exist on this model
        // are skipped. Extras not in the list keep whatever state the spawned vehicle has.
        foreach (var extra in Data.Extras)
        {
            if (int.TryParse(extra, out int id) && Vehicle.ExtraExists(id))
            {
                Vehicle.ToggleExtra(id, true);
            }
        }
        // Marked persistent so the game does not clean it up like an ambient vehicle.
        Vehicle.IsPersistent = true;
        if (Vehicle.AttachedBlip == null)
        {
            Blip blip = Vehicle.AddBlip();
            blip.Sprite = BlipSprite.PersonalVehicleCar;
            blip.Name = Data.Name;
        }
        // Uses Add, so it relies on the vehicle not being in Fuel.Vehicles yet, as holds for one
        // just spawned above.
        Fuel.Vehicles.Add(Vehicle, Data.FuelLevel);
        Vehicle.EngineHealth = Data.EngineHealth;
        Vehicle.DirtLevel = 15f;
        AreModDone = true;
        // The player is seated only in the vehicle whose name matches the one UpdateVehicle last
        // recorded. Leaving a vehicle clears that record in the tick, so a player who was on foot
        // is not moved.
        if(JsonDatas.ZombiModDatas.Player.CurrentVehicle == Data.Name)
        {
            DracarysModHelper.player.SetIntoVehicle(Vehicle, VehicleSeat.Driver);
        }
    }
    /// <summary>
    /// Refreshes Data from the live vehicle. Unlike SaveCurrent it overwrites mod entries by key
    /// and clears Extras first, so it can run again and again. Mod indices are read from the
    /// player's current vehicle, which is this one when called through CurrentJsonVeh.
    /// </summary>
    public void UpdateVehicle()
    {
        // Fuel drops a wrecked car from its levels; once repaired it goes on with its saved level.
        if (!Fuel.Vehicles.ContainsKey(Vehicle)) Fuel.Vehicles.Add(Vehicle, Data.FuelLevel);
        Data.FuelLevel = Fuel.Vehicles[Vehicle];
        Data.Position = Data.V3_ToVehPos(Vehicle.Position);
        Data.Heading = Vehicle.Heading;
        Data.WheelType = (int)Vehicle.Mods.WheelType;
        foreach (var item in Enum.GetValues(typeof(VehicleModType)))
        {
            Data.VehicleMods[item.ToString()] = DracarysModHelper.player.CurrentVehicle.Mods[(VehicleModType)item].Index;
        }
        Data.PrimaryColor = (int)Vehicle.Mods.PrimaryColor;
        Data.SecondaryColor = (int)Vehicle.Mods.SecondaryColor;
        Data.PrimaryRGB = Vehicle.Mods.CustomPrimaryColor;
        Data.SecondaryRGB = Vehicle.Mods.CustomSecondaryColor;
        Data.TrimColor = (int)Vehicle.Mods.TrimColor;
        Data.DashboardColor = (int)Vehicle.Mods.DashboardColor;
        Data.RimColor = (int)Vehicle.Mods.RimColor;
        Data.PearlescentColor = (int)Vehicle.Mods.PearlescentColor;
        Data.TireSmokeColor = Vehicle.Mods.TireSmokeColor;
        Data.Turbo = Vehicle.Mods[VehicleToggleModType.Turbo].IsInstalled;
        Data.Xenon = Vehicle.Mods[VehicleToggleModType.XenonHeadlights].IsInstalled;
        Data.XenonColor = Function.Call<int>(Hash.GET_VEHICLE_XENON_LIGHT_COLOR_INDEX, Vehicle);
        Data.NeonsLights.Left = Vehicle.Mods.IsNeonLightsOn(VehicleNeonLight.Left);
        Data.NeonsLights.Right = Vehicle.Mods.IsNeonLightsOn(VehicleNeonLight.Right);
        Data.NeonsLights.Front = Vehicle.Mods.IsNeonLightsOn(VehicleNeonLight.Front);
        Data.NeonsLights.Back = Vehicle.Mods.IsNeonLightsOn(VehicleNeonLight.Back);
        Data.NeonColor = Vehicle.Mods.NeonLightsColor;
        Data.FuelLevel = Fuel.Vehicles[Vehicle];
        Data.EngineHealth = Vehicle.EngineHealth;
        Data.Extras.Clear();
        for (int i = 0; i < 20; i++)
        {
            if (Vehicle.ExtraExists(i))
            {
                if (Vehicle.IsExtraOn(i))
                {
                    Data.Extras.Add(i.ToString());
                }
            }
        }
        // Records this entry's name as the player's vehicle, which LoadVehicle compares against
        // when deciding whether to seat the player.
        JsonDatas.ZombiModDatas.Player.CurrentVehicle = Data.Name;
    }
}

/// <summary>
/// With opt-in serialization only members marked JsonProperty are written. The quoted names are the
/// keys in the file, so changing one leaves existing files unable to fill that property.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class JsonVehicleData
{
    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty("Fuel/Battery Level")]
    public int FuelLevel { get; set; }

    [JsonProperty("Engine Health")]
    public float EngineHealth { get; set; }

    [JsonObject(MemberSerialization.OptIn)]
    public class VehiclePosition
    {
        [JsonProperty]
        public float X { get; set; }

        [JsonProperty]
        public float Y { get; set; }

        [JsonProperty]
        public float Z { get; set; }
    }

    [JsonProperty]
    public string Plate { get; set; }
    [JsonProperty]
    public string Model { get; set; }
    /// <summary>
    /// The position is stored as a plain X/Y/Z class. VehPos_To_V3 and V3_ToVehPos convert it to
    /// and from the game's Vector3.
    /// </summary>
    [JsonProperty]
    public VehiclePosition Position { get; set; } = new VehiclePosition();

    public Vector3 VehPos_To_V3()
    {
        return new Vector3(Position.X, Position.Y, Position.Z);
    }
    public VehiclePosition V3_ToVehPos(Vector3 v3)
    {
        return new VehiclePosition() { X = v3.X, Y = v3.Y, Z = v3.Z };
    }
    [JsonProperty]
    public float Heading { get; set; }
    [JsonProperty("Primary Color")]
    public int PrimaryColor { get; set; }
    [JsonProperty("Primary RGB")]
    public Color PrimaryRGB { get; set; } = new Color();
    [JsonProperty("Secondary Color")]
    public int SecondaryColor { get; set; }
    [JsonProperty("Secondary RGB")]
    public Color SecondaryRGB { get; set; } = new Color();
    [JsonProperty("Trim Color")]
    public int TrimColor { get; set; }
    [JsonProperty("Dashboard Color")]
    public int DashboardColor { get; set; }
    [JsonProperty("Rim Color")]
    public int RimColor { get; set; }
    [JsonProperty("Pearlescent Color")]
    public int PearlescentColor { get; set; }
    [JsonProperty("Tire Smoke Color")]
    public Color TireSmokeColor { get; set; } = new Color();
    [JsonProperty("Turbo")]
    public bool Turbo { get; set; }
    [JsonProperty("Xenon")]
    public bool Xenon { get; set; }
    [JsonProperty("Xenon Color")]
    public int XenonColor { get; set; }

    [JsonObject(MemberSerialization.OptIn)]
    public class Neons
    {
        [JsonProperty("Left")]
        public bool Left { get; set; }

        [JsonProperty("Right")]
        public bool Right { get; set; }

        [JsonProperty("Front")]
        public bool Front { get; set; }

        [JsonProperty("Back")]
        public bool Back { get; set; }
    }
    [JsonProperty("Neons")]
    public Neons NeonsLights { get; set; } = new Neons();

    [JsonProperty("Neon Color")]
    public Color NeonColor { get; set; } = new Color();

    [JsonProperty("Wheel Type")]
    public int WheelType { get; set; }

    /// <summary>
    /// Keys are VehicleModType names and values are mod indices, as written by SaveCurrent and
    /// UpdateVehicle.
    /// </summary>
    [JsonProperty]
    public Dictionary<string, int> VehicleMods { get; set; } = new Dictionary<string, int>();
    /// <summary>
    /// Ids of the extras that were switched on, kept as strings, which LoadVehicle parses back with
    /// int.TryParse.
    /// </summary>
    [JsonProperty]
    public List<string> Extras { get; set; } = new List<string>();

}

public class VehiclesJson : Script
{
    /// <summary>
    /// Reads the list held in JsonDatas.ZombiModDatas, so adding or removing here changes that
    /// shared list directly.
    /// </summary>
    public static List<JsonVehicle> JsonVehicles => JsonDatas.ZombiModDatas.Vehicles;

    public static NativeSubmenuItem Vehicles = new NativeSubmenuItem(new NativeMenu("Zombimod", "Vehicles"), Menu.menu);
    /// <summary>
    /// Before acting, Rename and Remove record here the entry and submenu they act on.
    /// </summary>
    public class CurrentVehToEdit
    {
        public JsonVehicle Vehicle { get; set; }
        public NativeSubmenuItem Submenu { get; set; }
    }

    public static CurrentVehToEdit CurrentVehicle = new CurrentVehToEdit();

    /// <summary>
    /// The tracked entry whose live vehicle is the player's current one, or null when there is
    /// none.
    /// </summary>
    public JsonVehicle CurrentJsonVeh => JsonVehicles.FirstOrDefault(v => v.Vehicle != null && v.Vehicle == DracarysModHelper.player.CurrentVehicle);
    public static bool init = false;
    /// <summary>
    /// Both timers start at the game time when the script is constructed. InitWaitTime paces the
    /// loading pass and LastUpdateVehTime paces the 10 s refresh.
    /// </summary>
    public int InitWaitTime = Game.GameTime;
    public int LastUpdateVehTime = Game.GameTime;

    public VehiclesJson()
    {
        // Every vehicle in the world is deleted before the tick spawns any saved vehicle.
        foreach (var item  in World.GetAllVehicles())
        {
            item.Delete();
        }
        Tick += (a, b) =>
        {
            // Saved vehicles spawn one per tick, at least 200 ms apart; each return leaves init
            // false so the loop resumes on the next tick. A vehicle that fails to spawn is passed
            // over (the tracking below drops it); the menu is built once every one was tried.
            if (!init)
            {
                if (JsonVehicles.Count > 0)
                {
                    foreach (var v in JsonVehicles)
                    {
                        if (Game.GameTime - InitWaitTime > 200)
                        {
                            if (v.Vehicle == null)
                            {
                                v.LoadVehicle();
                                if (v.Vehicle == null)
                                    continue;
                            }
                            else
                            {
                                // An entry whose vehicle already exists restarts the 200 ms wait,
                                // so the entries after it return on this tick and are tried later.
                                InitWaitTime = Game.GameTime;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                // The menu is built after the loading pass, and InitMenu lists only the entries
                // that have a live vehicle.
                InitMenu();
                init = true;
            }

            // Nothing below runs until loading is done and zombies are enabled.
            if (!init || !Zombies.IsZombiesEnabled)
                return;

            if (DracarysModHelper.player.IsInVehicle())
            {
                // A vehicle whose engine health is below 300, for example 250, or one in the
                // random broken list, is neither added nor refreshed while driven.
                if(DracarysModHelper.player.CurrentVehicle.EngineHealth >=300f && !RandomVehicles.RandomBrokenVehicles.Contains(DracarysModHelper.player.CurrentVehicle))
                {
                    if (!JsonVehicles.Any(v => v.Vehicle != null && v.Vehicle == DracarysModHelper.player.CurrentVehicle))
                    {
                        AddCurrentVehicleToJson();
                    }
                    else
                    {
                        // A tracked vehicle is refreshed and saved at most once every 10000 ms of
                        // game time while the player sits in it.
                        if (Game.GameTime - LastUpdateVehTime > 10000)
                        {
                            CurrentJsonVeh.UpdateVehicle();
                            JsonDatas.SaveJson();
                            LastUpdateVehTime = Game.GameTime;
                        }
                    }
                }
            }

            // Leaving a vehicle clears the recorded current vehicle, so LoadVehicle will not seat
            // the player in it. The empty check stops the save from repeating on every tick of the
            // exit.
            if (DracarysModHelper.player.IsExitingVehicle)
            {
                if (JsonDatas.ZombiModDatas.Player.CurrentVehicle != string.Empty)
                {
                    JsonDatas.ZombiModDatas.Player.CurrentVehicle = string.Empty;
                    JsonDatas.SaveJson();
                    LastUpdateVehTime = Game.GameTime;
                }
            }

            // Iterates over a copy because entries are removed. After one removal the loop breaks,
            // so several lost vehicles are dropped one per tick. The null test comes first, so the
            // blip code below never sees a missing vehicle.
            foreach (JsonVehicle jsonVehicle in JsonVehicles.ToList())
            {
                if (jsonVehicle.Vehicle == null || !jsonVehicle.Vehicle.Exists() || jsonVehicle.Vehicle.IsConsideredDestroyed)
                {
                    if (jsonVehicle.Vehicle != null && jsonVehicle.Vehicle.AttachedBlips.Count() > 0)
                    {
                        foreach (var blip in jsonVehicle.Vehicle.AttachedBlips)
                        {
                            if (blip != null)
                                blip.Delete();
                        }
                    }
                    JsonVehicles.Remove(jsonVehicle);
                    JsonDatas.SaveJson();
                    InitMenu();
                    break;
                }
                if (jsonVehicle.Vehicle.AttachedBlip == null)
                {
                    Blip blip = jsonVehicle.Vehicle.AddBlip();
                    blip.Sprite = BlipSprite.PersonalVehicleCar;
                    blip.Name = jsonVehicle.Data.Name;
                }
                else if (jsonVehicle.Vehicle.AttachedBlip != null)
                {
                    // The blip is hidden (alpha 0) while the player is in that vehicle and shown
                    // at 255 otherwise.
                    jsonVehicle.Vehicle.AttachedBlip.Alpha = DracarysModHelper.player.IsInVehicle(jsonVehicle.Vehicle) ? 0 : 255;
                }
            }
        };
    }

    /// <summary>
    /// Adds the player's vehicle as a new entry, with its name made unique by a suffix. With Car
    /// and Car_0 present, a new Car tries Car_0 and becomes Car_1. Names must be unique because
    /// LoadVehicle matches the player's vehicle by name.
    /// </summary>
    static void AddCurrentVehicleToJson()
    {
        JsonVehicle newVeh = new JsonVehicle();
        newVeh.SaveCurrent();
        newVeh.Vehicle.IsPersistent = true;
        string baseName = newVeh.Data.Name;
        int i = 0;
        while (JsonVehicles.Any(v => v.Data.Name == newVeh.Data.Name && v != newVeh))
        {
            newVeh.Data.Name = baseName + "_" + i;
            i++;
        }
        JsonVehicles.Add(newVeh);
        JsonDatas.SaveJson();
        InitMenu();
    }
    /// <summary>
    /// Rebuilds the Vehicles menu from scratch, with one submenu per entry that has a live vehicle.
    /// It runs after every add or removal so the list matches JsonVehicles. Each Rename and Remove
    /// closure captures its own entry and submenu.
    /// </summary>
    public static void InitMenu()
    {
        Vehicles.Menu.Clear();
        foreach (var veh in JsonVehicles)
        {
            if (veh.Vehicle == null)
                continue;
            var VehSub = new NativeSubmenuItem(new NativeMenu("Zombimod", veh.Data.Name), Vehicles.Menu);
            Vehicles.Menu.AddSubMenu(VehSub.Menu);
            var Rename = new NativeItem("Rename");
            Rename.Activated += (a, b) =>
            {
                CurrentVehicle.Vehicle = veh;
                CurrentVehicle.Submenu = VehSub;
                Menu.CallScreen(Menu.KeyboardCaller.RenameVehicle, veh.Data.Name);
            };
            var Remove = new NativeItem("Remove");
            // Remove drops only the blips and the saved entry, and the game vehicle stays in the
            // world. The menu is rebuilt, then this entry's submenu is hidden and the vehicle list
            // is shown.
            Remove.Activated += (a, b) =>
            {
                CurrentVehicle.Vehicle = veh;
                CurrentVehicle.Submenu = VehSub;
                if (veh.Vehicle != null && veh.Vehicle.AttachedBlips.Count() > 0)
                {
                    foreach (var blip in veh.Vehicle.AttachedBlips)
                    {
                        if (blip != null)
                            blip.Delete();
                    }
                }
                JsonVehicles.Remove(veh);
                JsonDatas.SaveJson();
                InitMenu();
                VehSub.Menu.Visible = false;
                Vehicles.Menu.Visible = true;
            };
            VehSub.Menu.Add(Rename);
            VehSub.Menu.Add(Remove);
            Menu.pool.Add(VehSub.Menu);
        }
        // Every item in the list comes from AddSubMenu, so each one is a NativeSubmenuItem and the
        // cast in the loop holds.
        foreach (NativeSubmenuItem item in Vehicles.Menu)
        {
            item.Menu.MouseBehavior = MenuMouseBehavior.Disabled;
        }
    }
}
