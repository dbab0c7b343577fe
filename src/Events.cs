/*
 * Runs timed world events of two kinds: crashed cargo sites with lootable props, and dealer spots
 * whose peds trade backpack items for a weapon. Each event is tied to an IPL whose loaded state is
 * what marks it as live. On its first tick the script clears leftover IPLs and props once. After
 * that, while Zombies.IsZombiesEnabled is true, each tick it creates blips, props, vehicles and
 * dealer peds for active events, deletes them for inactive ones, and rolls each event's spawn or
 * removal when its Interval passes. A loot prompt hands a prop to the LootState machine, which
 * walks, turns and plays a pickup before adding random CargoLoots to the backpack kept in
 * JsonDatas.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LemonUI.Menus;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Alignment = GTA.UI.Alignment;
using Blip = GTA.Blip;
using Font = GTA.UI.Font;
using Control = GTA.Control;
using Screen = GTA.UI.Screen;
using LemonUI.Elements;

/// <summary>
/// A Script subclass, so the script host constructs it and the constructor's Tick subscription
/// drives OnTick. All event state sits in instance fields, except the static init flag and the
/// static lookup tables.
/// </summary>
public class Events : Script
{
    /// <summary>
    /// The type sets an event's spawn chance and interval in InitEvents, forces the blip colour for
    /// dealers, picks the notification text, and limits spawning to one active event per type.
    /// </summary>
    public enum EventType
    {
        CrashedCargo,
        Dealer
    }
    /// <summary>
    /// Pool for the dealer reward, drawn uniformly with rand.Next(0, Count). Each entry's enum name
    /// is looked up in ConvertedToDisplay for the notification, so a weapon added here needs a
    /// matching key there or the trade throws KeyNotFoundException.
    /// </summary>
    public static List<WeaponHash> DealerWeapons = new List<WeaponHash>()
    {
        WeaponHash.Dagger,
        WeaponHash.Bat,
        WeaponHash.Bottle,
        WeaponHash.Crowbar,
        WeaponHash.GolfClub,
        WeaponHash.Hammer,
        WeaponHash.Hatchet,
        WeaponHash.Machete,
        WeaponHash.Nightstick,
        WeaponHash.Wrench,
        WeaponHash.BattleAxe,
        WeaponHash.PoolCue,
        WeaponHash.StoneHatchet,
        WeaponHash.CandyCane,
        WeaponHash.Pistol,
        WeaponHash.CombatPistol,
        WeaponHash.APPistol,
        WeaponHash.StunGun,
        WeaponHash.Pistol50,
        WeaponHash.SNSPistol,
        WeaponHash.HeavyPistol,
        WeaponHash.VintagePistol,
        WeaponHash.FlareGun,
        WeaponHash.MarksmanPistol,
        WeaponHash.Revolver,
        WeaponHash.DoubleActionRevolver,
        WeaponHash.CeramicPistol,
        WeaponHash.NavyRevolver,
        WeaponHash.PericoPistol,
        WeaponHash.WM29Pistol,
        WeaponHash.MicroSMG,
        WeaponHash.SMG,
        WeaponHash.AssaultSMG,
        WeaponHash.CombatPDW,
        WeaponHash.MachinePistol,
        WeaponHash.MiniSMG,
        WeaponHash.TacticalSMG,
        WeaponHash.PumpShotgun,
        WeaponHash.SawnOffShotgun,
        WeaponHash.AssaultShotgun,
        WeaponHash.BullpupShotgun,
        WeaponHash.HeavyShotgun,
        WeaponHash.DoubleBarrelShotgun,
        WeaponHash.SweeperShotgun,
        WeaponHash.CombatShotgun,
        WeaponHash.AssaultRifle,
        WeaponHash.CarbineRifle,
        WeaponHash.AdvancedRifle,
        WeaponHash.SpecialCarbine,
        WeaponHash.BullpupRifle,
        WeaponHash.CompactRifle,
        WeaponHash.MilitaryRifle,
        WeaponHash.HeavyRifle,
        WeaponHash.ServiceCarbine,
        WeaponHash.MG,
        WeaponHash.CombatMG,
        WeaponHash.Gusenberg,
        WeaponHash.SniperRifle,
        WeaponHash.HeavySniper,
        WeaponHash.MarksmanRifle,
        WeaponHash.Musket,
        WeaponHash.PrecisionRifle,
        WeaponHash.RPG,
        WeaponHash.GrenadeLauncher,
        WeaponHash.GrenadeLauncherSmoke,
        WeaponHash.Minigun,
        WeaponHash.HomingLauncher,
        WeaponHash.CompactGrenadeLauncher,
        WeaponHash.Flare
    };

    /// <summary>
    /// Maps a WeaponHash enum name, as produced by ToString(), to the text shown in the dealer
    /// reward notification. The dealer trade is the only code here that reads it, and only for
    /// weapons from DealerWeapons, so the other keys are never looked up by this class.
    /// </summary>
    public static readonly Dictionary<string,string> ConvertedToDisplay = new Dictionary<string, string>()
    {
        { "Knife", "Knife" },
        { "Nightstick", "Nightstick" },
        { "Hammer", "Hammer" },
        { "Bat", "Bat" },
        { "GolfClub", "Golf Club" },
        { "Crowbar", "Crowbar" },
        { "Bottle", "Bottle" },
        { "SwitchBlade", "Switch Blade" },
        { "BattleAxe", "Battle Axe" },
        { "PoolCue", "Pool Cue" },
        { "Wrench", "Wrench" },
        { "StoneHatchet", "Stone Hatchet" },
        { "CandyCane", "Candy Cane" },
        { "Pistol", "Pistol" },
        { "PistolMk2", "Pistol Mk II" },
        { "CombatPistol", "Combat Pistol" },
        { "APPistol", "AP Pistol" },
        { "Pistol50", "Pistol .50" },
        { "FlareGun", "Flare Gun" },
        { "MarksmanPistol", "Marksman Pistol" },
        { "Revolver", "Revolver" },
        { "RevolverMk2", "Revolver Mk II" },
        { "DoubleActionRevolver", "Double Action Revolver" },
        { "UpNAtomizer", "Up-N-Atomizer" },
        { "CeramicPistol", "Ceramic Pistol" },
        { "NavyRevolver", "Navy Revolver" },
        { "MetalDetector", "Metal Detector" },
        { "PericoPistol", "Perico Pistol" },
        { "WM29Pistol", "WM 29 Pistol" },
        { "HackingDevice", "Hacking Device" },
        { "MicroSMG", "Micro SMG" },
        { "SMG", "SMG" },
        { "SMGMk2", "SMG Mk II" },
        { "AssaultSMG", "Assault SMG" },
        { "CombatPDW", "Combat PDW" },
        { "MiniSMG", "Mini SMG" },
        { "TacticalSMG", "Tactical SMG" },
        { "AssaultRifle", "Assault Rifle" },
        { "AssaultrifleMk2", "Assault Rifle Mk II" },
        { "CarbineRifle", "Carbine Rifle" },
        { "CarbineRifleMk2", "Carbine Rifle Mk II" },
        { "AdvancedRifle", "Advanced Rifle" },
        { "CompactRifle", "Compact Rifle" },
        { "MilitaryRifle", "Military Rifle" },
        { "HeavyRifle", "Heavy Rifle" },
        { "ServiceCarbine", "Service Carbine" },
        { "BattleRifle", "Battle Rifle" },
        { "MG", "MG" },
        { "CombatMG", "Combat MG" },
        { "CombatMGMk2", "Combat MG Mk II" },
        { "UnholyHellbringer", "Unholy Hellbringer" },
        { "PumpShotgun", "Pump Shotgun" },
        { "PumpShotgunMk2", "Pump Shotgun Mk II" },
        { "SawnOffShotgun", "Sawn Off Shotgun" },
        { "AssaultShotgun", "Assault Shotgun" },
        { "BullpupShotgun", "Bullpup Shotgun" },
        { "DoubleBarrelShotgun", "Double Barrel Shotgun" },
        { "SweeperShotgun", "Sweeper Shotgun" },
        { "CombatShotgun", "Combat Shotgun" },
        { "StunGun", "Stun Gun" },
        { "StunGunMultiplayer", "Stun Gun Multiplayer" },
        { "SniperRifle", "Sniper Rifle" },
        { "HeavySniper", "Heavy Sniper" },
        { "HeavySniperMk2", "Heavy Sniper Mk II" },
        { "PrecisionRifle", "Precision Rifle" },
        { "GrenadeLauncher", "Grenade Launcher" },
        { "GrenadeLauncherSmoke", "Grenade Launcher Smoke" },
        { "CompactGrenadeLauncher", "Compact Grenade Launcher" },
        { "CompactEMPLauncher", "Compact EMP Launcher" },
        { "RPG", "RPG" },
        { "Minigun", "Minigun" },
        { "Widowmaker", "Widowmaker" },
        { "SnowballLauncher", "Snowball Launcher" },
        { "Grenade", "Grenade" },
        { "StickyBomb", "Sticky Bomb" },
        { "SmokeGrenade", "Smoke Grenade" },
        { "BZGas", "BZ Gas" },
        { "Molotov", "Molotov" },
        { "PipeBomb", "Pipe Bomb" },
        { "FireExtinguisher", "Fire Extinguisher" },
        { "PetrolCan", "Petrol Can" },
        { "HazardousJerryCan", "Hazardous Jerry Can" },
        { "FertilizerCan", "Fertilizer Can" },
        { "AcidPackage", "Acid Package" },
        { "SNSPistol", "SNS Pistol" },
        { "SNSPistolMk2", "SNS Pistol Mk II" },
        { "SpecialCarbine", "Special Carbine" },
        { "SpecialCarbineMk2", "Special Carbine Mk II" },
        { "HeavyPistol", "Heavy Pistol" },
        { "BullpupRifle", "Bullpup Rifle" },
        { "BullpupRifleMk2", "Bullpup Rifle Mk II" },
        { "HomingLauncher", "Homing Launcher" },
        { "ProximityMine", "Proximity Mine" },
        { "Snowball", "Snowball" },
        { "VintagePistol", "Vintage Pistol" },
        { "Dagger", "Dagger" },
        { "Firework", "Firework" },
        { "Musket", "Musket" },
        { "MarksmanRifle", "Marksman Rifle" },
        { "MarksmanRifleMk2", "Marksman Rifle Mk II" },
        { "HeavyShotgun", "Heavy Shotgun" },
        { "Gusenberg", "Gusenberg" },
        { "Hatchet", "Hatchet" },
        { "Railgun", "Railgun" },
        { "RailgunXmas3", "Railgun Xmas" },
        { "Unarmed", "Unarmed" },
        { "KnuckleDuster", "Knuckle Duster" },
        { "Machete", "Machete" },
        { "MachinePistol", "Machine Pistol" },
        { "Flashlight", "Flashlight" },
        { "Ball", "Ball" },
        { "Flare", "Flare" },
        { "NightVision", "Night Vision" },
        { "Parachute", "Parachute" }
    };
    /// <summary>
    /// Names handed to JsonDatas.AddRemoveLoot when a cargo prop is looted. Each draw picks one
    /// entry uniformly, so listing a name twice would double its odds.
    /// </summary>
    public static readonly List<string> CargoLoots = new List<string>
    {
        "Bottle",
        "Matches",
        "Cloth",
        "Plastic",
        "Alcohol",
        "Electronic",
        "Metal",
        "Weapon parts",
        "Paint",
        "Vehicle parts",
        "Bandage",
        "Armor",
        "Battery"
    };
    /// <summary>
    /// One event site: its IPL name, position and blip look, plus the props, vehicles and peds to
    /// create while the IPL is loaded. The fields below also carry the spawn timer and the live
    /// blip handle between ticks.
    /// </summary>
    public class Event
    {
        /// <summary>
        /// Read by InitEvents to overwrite spawnChance and Interval, and by OnTick for the blip
        /// colour, notification text and the same-type exclusion.
        /// </summary>
        public EventType eventType;
        /// <summary>
        /// Used as the IPL name for IS_IPL_ACTIVE, REQUEST_IPL and REMOVE_IPL, so it must match an
        /// IPL the game can load.
        /// </summary>
        public string Name { get; set; }
        public List<EventLoot> Lootables {  get; set; }
        public List<EventVehicle> Vehicles { get; set; }
        public List<EventPed> Peds { get; set; }
        /// <summary>
        /// Calls the native on every read, so its value changes as soon as REQUEST_IPL or
        /// REMOVE_IPL takes effect; OnTick reads it several times per event per tick.
        /// </summary>
        public bool isActive { get => Function.Call<bool>(Hash.IS_IPL_ACTIVE, Name); }
        /// <summary>
        /// Reference time for the spawn timer, in Game.GameTime milliseconds. OnTick acts when
        /// GameTime - SpawnedTime exceeds Interval, then resets it to the current time.
        /// </summary>
        public int SpawnedTime { get; set; } = Game.GameTime;
        /// <summary>
        /// Compared against a roll of 0 to 100 inclusive; the roll must be less than or equal to
        /// this value for the event to start.
        /// </summary>
        public int spawnChance { get; set; }
        /// <summary>
        /// Milliseconds between spawn or removal checks. The default is replaced by the constructor
        /// and then again by InitEvents.
        /// </summary>
        public int Interval { get; set; } = 300000;
        public Vector3 Position { get; set; }
        public BlipSprite EventBlipSprite { get; set; }
        public BlipColor EventBlipColor { get; set; }
        public string BlipName { get; set; }
        /// <summary>
        /// Null whenever no blip exists. OnTick creates the blip only when this is null and clears
        /// it back to null after deleting it.
        /// </summary>
        public Blip EventBlip { get; set; } = null;
        /// <summary>
        /// Lists are stored by reference, not copied. Lootables, Vehicles and Peds must be non-null
        /// because OnTick iterates them.
        /// </summary>
        public Event(EventType type, string eventName, Vector3 position,BlipSprite eventBlipSprite, BlipColor eventBlipColor, string blipName, int interval, int chance, List<EventLoot> lootables, List<EventVehicle> vehicles, List<EventPed> peds)
        {
            eventType = type;
            Position = position;
            EventBlipSprite = eventBlipSprite;
            EventBlipColor = eventBlipColor;
            BlipName = blipName;
            Interval = interval;
            spawnChance = chance;
            Name = eventName;
            Lootables = lootables;
            Vehicles = vehicles;
            Peds = peds;
            // Puts the first timer start up to one interval into the future, which spreads out the
            // events' first checks. Example: GameTime 10000 and a draw of 600000 give SpawnedTime
            // 610000. With the 900000 interval InitEvents later sets for crashes, the first roll
            // then happens after GameTime 1510000.
            SpawnedTime = Game.GameTime + DracarysModHelper.rand.Next(0, interval);
        }
    }
    /// <summary>
    /// A prop to be placed while its event is active. Once OnTick has created the entity, it is
    /// kept in Prop.
    /// </summary>
    public class EventLoot
    {
        public string ModelName { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation {  get; set; }
        /// <summary>
        /// The spawned entity, or null before the first successful creation. It is not cleared
        /// after Delete; it is the Exists() check that lets OnTick create it again.
        /// </summary>
        public Prop Prop { get; set; }
        /// <summary>
        /// Set at the end of a loot, which hides the prompt for that prop. It is reset to false on
        /// the first tick and whenever the event is inactive, so a prop can be looted again only in
        /// a later activation.
        /// </summary>
        public bool isLooted { get; set; }
        public EventLoot(string name, Vector3 pos, Vector3 rot)
        {
            ModelName = name;
            Position = pos;
            Rotation = rot;
        }
    }
    /// <summary>
    /// A vehicle placed near an event site. It is created only while the player is within 100 of
    /// the event position, and the live entity is kept in Vehicle.
    /// </summary>
    public class EventVehicle
    {
        public VehicleHash VehicleModel { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public Vehicle Vehicle { get; set; }
        /// <summary>
        /// Written to the spawned vehicle's EngineHealth. Most events here pass 0; dealer_7 passes
        /// 1000.
        /// </summary>
        public float EngineHealth { get; set; }
        /// <summary>
        /// Must be non-null, because OnTick reads Count before opening each listed door.
        /// </summary>
        public List<VehicleDoorIndex> DoorsToOpen { get; set; }
        public bool canBeDriven { get; set; } = false;
        public bool isPositionFrozen { get; set; } = true;
        public EventVehicle(VehicleHash model, Vector3 pos, Vector3 rot, bool frozen, bool candrive, List<VehicleDoorIndex> toOpen, float engineHealth)
        {
            VehicleModel = model;
            Position = pos;
            Rotation = rot;
            isPositionFrozen = frozen;
            canBeDriven = candrive;
            DoorsToOpen = toOpen;
            EngineHealth = engineHealth;

        }
    }
    /// <summary>
    /// A ped placed at an event. Only the Dealer type gets spawn and trade handling in OnTick. Each
    /// dealer carries its own three demands, its reward logo and its trade state.
    /// </summary>
    public class EventPed
    {
        /// <summary>
        /// OnTick's switch statements only handle Z_type.Dealer; any other type is never spawned.
        /// </summary>
        public Z_Settings.Z_type Type { get; set; }
        public PedHash Model { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        /// <summary>
        /// Null until spawned, and set back to null whenever the event is inactive. A non-null
        /// value sends OnTick into the trade branch instead of the spawn branch.
        /// </summary>
        public Ped Ped { get; set; }
        /// <summary>
        /// Shows the dealer's demands while the player is close. InitSecondaryMenu fills it after
        /// WantedSources is generated.
        /// </summary>
        public SecondaryMenu SMenu { get; set; } = new SecondaryMenu() { IsRecipe = true};
        /// <summary>
        /// Replaced by a fresh list each time the ped is spawned, so the demands are rolled again
        /// with every new dealer.
        /// </summary>
        public List<WantedSource> WantedSources { get; set; } = new List<WantedSource>();
        public GivingSource GivingSource { get; set; } = new GivingSource();
        /// <summary>
        /// Once true, the dealer shows no prompt and refuses further trades. It is reset to false
        /// when the ped is spawned again.
        /// </summary>
        public bool isDealDone { get; set; } = false;
        /// <summary>
        /// The model is stored back as a PedHash, so the constructor accepts the PedHash values
        /// used in the event table.
        /// </summary>
        public EventPed(Model model,Vector3 position,Vector3 rotation,Z_Settings.Z_type type)
        {
            Model = (PedHash)model;
            Position = position;
            Rotation = rotation;
            Type = type;
        }
        /// <summary>
        /// Turns WantedSources into the dealer's recipe menu, followed by the reward entry. It must
        /// run after WantedSources is filled, as the dealer spawn code does.
        /// </summary>
        public void InitSecondaryMenu()
        {
            Dictionary<string, int> recipe = new Dictionary<string, int>();
            foreach(WantedSource source in WantedSources)
            {
                // Dictionary.Add throws on a duplicate key, so source types must be distinct and
                // none may be "Dealer box". The spawn code ensures this by removing each drawn
                // name from its working list.
                recipe.Add(source.SourceType, source.Count);
            }
            // The reward entry carries -1 instead of a required count.
            recipe.Add("Dealer box", -1);
            SMenu.UpdateElements(recipe.Keys.ToArray());
            foreach(SM_Element element in SMenu.Elements)
            {
                // Each element's Source must be one of the keys passed to UpdateElements, or this
                // indexer throws KeyNotFoundException.
                element.RecipeCount = recipe[element.Source];
                element.ShowType = ElementShowType.Full;
            }
            // Marks the last element to show "???" instead of a count. This is meant to be the
            // "Dealer box" entry added last, which holds as long as Elements follows the order of
            // the keys passed in. It throws if Elements is empty.
            SMenu.Elements[SMenu.Elements.Count-1].ShowType = ElementShowType.CustomText;
            SMenu.Elements[SMenu.Elements.Count - 1].CustomText = "???";
        }
    }
    /// <summary>
    /// The reward shown below a dealer's demands: a name, which is also its texture key, and a
    /// logo.
    /// </summary>
    public class GivingSource
    {
        public string Name { get; set; }
        /// <summary>
        /// The empty default keeps Logo non-null until the dealer spawn code replaces it with the
        /// "Dealer box" sprite.
        /// </summary>
        public Sprite Logo { get; set; } = new Sprite("","", SizeF.Empty, PointF.Empty);
    }
    /// <summary>
    /// One item a dealer asks for, with its required count, its icon and the text showing what the
    /// player has against what is needed.
    /// </summary>
    public class WantedSource
    {
        public string SourceType { get; set; }
        /// <summary>
        /// Set by the spawn code to 1, 2 or 3. The trade needs at least this many in the backpack
        /// and removes exactly this many.
        /// </summary>
        public int Count { get; set; }
        public Sprite Logo { get; set; } = new Sprite("", "", SizeF.Empty, PointF.Empty);
        /// <summary>
        /// Starts as "1/count" at spawn. InitDealerMenu rewrites it as the backpack amount over
        /// Count.
        /// </summary>
        public ScaledText CountText { get; set; } = new ScaledText(PointF.Empty, "");

    }
    /// <summary>
    /// Every event is checked on every tick. List order only sets the order of processing and of
    /// the same-type exclusion check.
    /// </summary>
    public List<Event> events;
    Random randType;
    Random randCount;
    private bool isAnyEventActive;
    private int LastEventSpawnTime;
    /// <summary>
    /// Static, so the first-tick cleanup runs once for all Events instances, not once per instance.
    /// </summary>
    public static bool init = false;
    public Events()
    {
        // Six crash sites and thirteen dealer sites. The interval and chance passed here are
        // overwritten by InitEvents; only the constructor's SpawnedTime offset uses the interval
        // given here.
        events = new List<Event>
        {
            // Crashed Cargo
            new Event(EventType.CrashedCargo,
                "crashed_0",                                                // Name
                new Vector3(1563f, 139.17f, 212f),                          // Position
                BlipSprite.Crashed,                                         // Sprite
                BlipColor.Yellow,                                           // Color
                "Crashed plane",                                            // Text
                1200000,                                                    // Interval
                50,                                                         //Chance
                new List<EventLoot>                                         // Lootables
                {
                    new EventLoot("ch_prop_box_ammo01a",new Vector3(1576.97f,155.76f,221.34f),new Vector3(19.99f,1.28f,-62.24f)),
                    new EventLoot("ch_prop_box_ammo01b",new Vector3(1590.47f,159.89f,222.72f),new Vector3(-19.67f,-2.39f,-144.78f)),
                    new EventLoot("ch_prop_toolbox_01a",new Vector3(1516.61f,146.51f,186.17f),new Vector3(-8.19f,-16.89f,49.38f)),
                    new EventLoot("xm_prop_x17_boxwood_01",new Vector3(1558.06f,120.56f,203.83f),new Vector3(26.03f,35.81f,-138.17f)),
                    new EventLoot("xm3_prop_xm3_box_ch_01a",new Vector3(1570.67f,143.24f,216.38f),new Vector3(-4.84f,29.84f,-158.96f)),
                    new EventLoot("xm3_prop_xm3_box_pharma_01a",new Vector3(1552.54f,91.38f,192f),new Vector3(4.49f,-26.05f,13.19f)),
                    new EventLoot("xm3_prop_xm3_box_pharma_01a",new Vector3(1541.55f,103.45f,188.82f),new Vector3(-6.94f,-0.04f,-70.11f)),
                    new EventLoot("xm3_prop_xm3_box_pile_tq_01b",new Vector3(1564.73f,139.86f,212.27f),new Vector3(-21.51f,27.64f,174.25f)),
                    new EventLoot("xm3_prop_xm3_box_wood02a",new Vector3(1557.5f,115.45f,202.39f),new Vector3(-40.05f,19.32f,128.91f)),
                    new EventLoot("xm3_prop_xm3_box_wood03a",new Vector3(1572.85f,167.97f,221.64f),new Vector3(18.88f,-15.45f,-36.42f)),
                    new EventLoot("xm3_prop_xm3_box_wood_01a",new Vector3(1584.8f,160.26f,223.99f),new Vector3(-11.81f,-11.85f,157.33f)),
                    new EventLoot("xm3_prop_xm3_boxwood_01a",new Vector3(1592.4f,130.72f,216.97f),new Vector3(-5.28f,-14.55f,93.95f)),
                    new EventLoot("xm3_prop_xm3_product_box_01",new Vector3(1569.54f,166.47f,225.67f),new Vector3(20.19f,-14.66f,-40.04f)),
                    new EventLoot("xm_prop_x17_boxwood_01",new Vector3(1551.94f,142.69f,204.81f),new Vector3(16.63f,33.49f,-135.14f)),
                    new EventLoot("prop_ld_suitcase_01",new Vector3(1575.62f,144.88f,218.81f),new Vector3(68.85f,-149.28f,125.2f)),
                    new EventLoot("prop_suitcase_01",new Vector3(1555.66f,169.97f,211.65f),new Vector3(56.25f,168.17f,96.04f)),
                    new EventLoot("prop_suitcase_01",new Vector3(1539.5f,122.98f,192.37f),new Vector3(-59.12f,159.58f,-67.01f)),
                    new EventLoot("prop_suitcase_01c",new Vector3(1549.85f,102.58f,192.88f),new Vector3(-60.13f,107.06f,-70.35f)),
                    new EventLoot("prop_suitcase_01d",new Vector3(1556.86f,97.3f,195.46f),new Vector3(-60.95f,105.48f,-65.2f)),
                },
                new List<EventVehicle>(),
                new List<EventPed>()
            ),
            new Event(EventType.CrashedCargo,
                "crashed_1",                                                 //Name                                                
                new Vector3(1905f, -1702f, 198f),                            //Positon
                BlipSprite.Crashed,                                           //Sprite
                BlipColor.Yellow,                                           //Color
                "Crashed plane" ,                                           //Text
                1200000,                                                    //Interval
                50,                                                         //Chance
                new List<EventLoot>                                         //Lootables
                {
                    new EventLoot("ch_prop_box_ammo01a",new Vector3(1895.52f,-1725.61f,198.28f),new Vector3(-18.96f,-2.03f,71.01f)),
                    new EventLoot("ch_prop_box_ammo01b",new Vector3(1902.5f,-1720.4f,200.09f),new Vector3(-8.61f,3.59f,-101.48f)),
                    new EventLoot("ch_prop_ch_box_ammo_06a",new Vector3(1904.23f,-1718.77f,197.76f),new Vector3(-0.41f,0.18f,103.98f)),
                    new EventLoot("ch_prop_toolbox_01a",new Vector3(1910.15f,-1691.11f,199.23f),new Vector3(-70.08f,-152.69f,-60.21f)),
                    new EventLoot("h4_prop_h4_box_ammo03a",new Vector3(1922.27f,-1676.16f,203.67f),new Vector3(10.83f,8.44f,-88.71f)),
                    new EventLoot("h4_prop_h4_boxpile_01b",new Vector3(1880.35f,-1772.24f,197.87f),new Vector3(-10.1f,-8.97f,63.99f)),
                    new EventLoot("h4_prop_h4_tool_box_02",new Vector3(1877.74f,-1750.82f,198.8f),new Vector3(0.0f,0.0f,-61.83f)),
                    new EventLoot("hei_prop_heist_box",new Vector3(1896.08f,-1760.2f,199.64f),new Vector3(20.81f,9.91f,3f)),
                    new EventLoot("imp_prop_impexp_boxwood_01",new Vector3(1942.48f,-1748.8f,173f),new Vector3(-40.89f,4.62f,-126.29f)),
                    new EventLoot("m23_1_prop_m31_heavybox_01a",new Vector3(1919.38f,-1745.2f,191.95f),new Vector3(43.18f,16.79f,27.78f)),
                    new EventLoot("prop_box_ammo03a",new Vector3(1924.88f,-1694.37f,198.41f),new Vector3(12.54f,16.19f,-21.31f)),
                    new EventLoot("prop_box_ammo04a",new Vector3(1909.67f,-1679.22f,198.62f),new Vector3(0.79f,24.91f,-176.89f)),
                    new EventLoot("prop_box_wood01a",new Vector3(1898.51f,-1670.08f,189.47f),new Vector3(20.22f,-19.03f,-71.39f)),
                    new EventLoot("prop_box_wood02a_mws",new Vector3(1894.35f,-1742.12f,199.47f),new Vector3(1.82f,-1.69f,-176.47f)),
                    new EventLoot("prop_cardbordbox_03a",new Vector3(1885.31f,-1762f,200.81f),new Vector3(15.22f,11.68f,158.87f)),
                },
                new List<EventVehicle>(),
                new List<EventPed>()
            ),
            new Event(EventType.CrashedCargo,
                "crashed_2",                                                 //Name                                                
                new Vector3(-760.8229f, 895.12665f, 204.11497f),             //Positon
                BlipSprite.Crashed,                                           //Sprite
                BlipColor.Yellow,                                           //Color
                "Crashed plane" ,                                           //Text
                1200000,                                                    //Interval
                50,                                                         //Chance
                new List<EventLoot>                                         //Lootables
                {
                    new EventLoot("ch_prop_toolbox_01a",new Vector3(-783.1500f,867.7900f,202.3600f),new Vector3(89.9400f,157.8600f,0.0000f)),
                    new EventLoot("ch_prop_toolbox_01a",new Vector3(-785.0000f,866.6700f,202.3600f),new Vector3(89.4600f,57.2200f,23.8700f)),
                    new EventLoot("h4_prop_h4_box_ammo03a",new Vector3(-759.6000f,889.0200f,202.5200f),new Vector3(0.7100f,-6.8900f,64.1100f)),
                    new EventLoot("h4_prop_h4_boxpile_01b",new Vector3(-763.5900f,912.8000f,215.5400f),new Vector3(-12.3400f,23.0000f,-80.6100f)),
                    new EventLoot("hei_prop_heist_ammo_box",new Vector3(-758.3600f,922.1400f,225.5800f),new Vector3(-22.2300f,14.4800f,170.1600f)),
                    new EventLoot("hei_prop_heist_wooden_box",new Vector3(-762.9900f,897.5200f,210.5000f),new Vector3(-11.7500f,155.2900f,67.5300f)),
                    new EventLoot("imp_prop_impexp_boxwood_01",new Vector3(-744.8700f,943.4700f,235.5200f),new Vector3(-13.9000f,-9.2600f,95.9500f)),
                    new EventLoot("prop_box_ammo03a",new Vector3(-789.6800f,894.0100f,205.2500f),new Vector3(-31.9800f,8.8600f,133.9000f)),
                    new EventLoot("prop_box_ammo04a",new Vector3(-796.2500f,911.8100f,216.3900f),new Vector3(-46.2900f,-179.0000f,20.5400f)),
                    new EventLoot("prop_box_wood01a",new Vector3(-776.3500f,872.4500f,202.2900f),new Vector3(-0.7900f,1.8700f,162.2800f)),
                    new EventLoot("prop_box_wood02a_mws",new Vector3(-764.7200f,864.2900f,203.6200f),new Vector3(20.6400f,-6.7800f,-135.2900f)),
                    new EventLoot("prop_box_wood02a_pu",new Vector3(-798.3700f,896.2200f,203.3600f),new Vector3(17.7000f,13.2100f,-29.2500f)),
                    new EventLoot("prop_boxpile_04a",new Vector3(-764.6500f,907.7900f,221.7100f),new Vector3(20.4800f,25.0600f,-104.9000f)),
                    new EventLoot("prop_tool_box_04",new Vector3(-758.8400f,915.2900f,217.4500f),new Vector3(79.4100f,-146.9600f,30.9600f)),
                    new EventLoot("sf_prop_sf_box_wood_01a",new Vector3(-751.3400f,942.4400f,233.1600f),new Vector3(26.7400f,-3.6900f,-21.0900f)),
                    new EventLoot("prop_suitcase_01",new Vector3(-777.7500f,875.3900f,202.4100f),new Vector3(87.4500f,153.3300f,114.3700f)),
                    new EventLoot("prop_suitcase_01c",new Vector3(-749.4700f,917.7800f,223.5100f),new Vector3(-50.4000f,128.7300f,-54.2000f)),
                    new EventLoot("prop_suitcase_03b",new Vector3(-762.2800f,877.3500f,202.7300f),new Vector3(0.0600f,-89.9700f,174.9700f))
                },
                new List<EventVehicle>(),
                new List<EventPed>()
            ),
            new Event( EventType.CrashedCargo,
                "crashed_3",                                                //Name                                                
                new Vector3(1868.5859f, 2625.355f, 44.672035f),             //Positon
                BlipSprite.Crashed,                                           //Sprite
                BlipColor.Yellow,                                           //Color
                "Crashed plane" ,                                           //Text
                1200000,                                                    //Interval
                50,                                                         //Chance
                new List<EventLoot>                                         //Lootables
                {
                    new EventLoot("hei_prop_carrier_cargo_04b",new Vector3(1856.1800f,2694.2500f,44.8500f),new Vector3(1.3400f,-1.6700f,-12.9200f)),
                    new EventLoot("xm_prop_x17_boxwood_01",new Vector3(1852.2200f,2711.1100f,45.5900f),new Vector3(-20.0500f,2.8900f,117.9400f)),
                    new EventLoot("xm3_prop_xm3_product_box_01",new Vector3(1856.4900f,2705.4700f,51.8800f),new Vector3(8.7500f,-18.3300f,-4.0500f)),
                    new EventLoot("xm3_prop_xm3_box_wood_01a",new Vector3(1867.4200f,2683.9800f,44.8700f),new Vector3(-0.4400f,-0.7200f,143.0600f)),
                    new EventLoot("xm3_prop_xm3_box_wood03a",new Vector3(1871.4600f,2677.3100f,44.6800f),new Vector3(0.0400f,-0.0900f,59.9100f)),
                    new EventLoot("xm3_prop_xm3_box_wood03a",new Vector3(1864.5800f,2666.1700f,44.6800f),new Vector3(-0.0100f,-0.0400f,-158.5400f)),
                    new EventLoot("xm3_prop_xm3_box_wood02a",new Vector3(1879.3100f,2666.2000f,45.1000f),new Vector3(2.2200f,13.4600f,-112.9200f)),
                    new EventLoot("xm3_prop_xm3_box_pile_tq_01b",new Vector3(1866.0600f,2626.6800f,44.6700f),new Vector3(0.0000f,-0.0100f,-97.6400f)),
                    new EventLoot("v_ind_cs_toolbox2",new Vector3(1882.1400f,2606.0600f,46.1300f),new Vector3(-29.2600f,1.3900f,-68.7000f)),
                    new EventLoot("sf_prop_sf_box_wood_01a",new Vector3(1876.8600f,2617.6600f,46.4900f),new Vector3(1.7400f,22.3500f,21.9600f)),
                    new EventLoot("hei_prop_heist_wooden_box",new Vector3(1866.1100f,2601.7900f,44.9600f),new Vector3(-0.0300f,-0.0400f,-61.6300f)),
                    new EventLoot("h4_prop_h4_tool_box_01a",new Vector3(1899.5000f,2588.6100f,44.8100f),new Vector3(0.0000f,-0.0000f,93.0100f)),
                    new EventLoot("h4_prop_h4_box_ammo03a",new Vector3(1894.9700f,2630.0000f,44.6400f),new Vector3(0.2400f,-0.2200f,-37.4400f)),
                    new EventLoot("ch_prop_box_ammo01b",new Vector3(1908.3500f,2629.9700f,44.6700f),new Vector3(0.2100f,0.1400f,141.6900f)),
                    new EventLoot("prop_box_ammo04a",new Vector3(1875.7900f,2696.2600f,45.2600f),new Vector3(-87.2400f,34.7200f,173.9900f)),
                    new EventLoot("h4_prop_h4_boxpile_01a",new Vector3(1885.9400f,2682.0400f,44.8000f),new Vector3(0.0000f,-0.0000f,138.4100f)),
                    new EventLoot("xm3_prop_xm3_box_pile_tq_01b",new Vector3(1865.4600f,2619.1800f,55.2200f),new Vector3(0.0000f,-4.0000f,140.6900f)),
                    new EventLoot("prop_suitcase_01d",new Vector3(1880.6200f,2630.8900f,44.8500f),new Vector3(-89.9100f,-120.7400f,-5.8500f)),
                },
                new List<EventVehicle>(),
                new List<EventPed>()
            ),
            new Event(EventType.CrashedCargo,
                "crashed_4",                                             //Name                                                
                new Vector3(-63.004677f, 3370.962f, 50.271896f),         //Positon
                BlipSprite.Crashed,                                       //Sprite
                BlipColor.Yellow,                                       //Color
                "Crashed plane",                                        //Text
                1200000,                                                //Interval
                50,                                                     //Chance
                new List<EventLoot>                                     //Lootables
                {
                    new EventLoot("h4_prop_h4_boxpile_01b",new Vector3(-75.2200f,3358.0800f,52.5600f),new Vector3(-1.3300f,-15.7200f,165.1900f)),
                    new EventLoot("prop_boxpile_08a",new Vector3(-42.6000f,3347.1900f,45.0500f),new Vector3(-8.8700f,-11.9900f,-132.7700f)),
                    new EventLoot("ch_prop_box_ammo01b",new Vector3(-62.9600f,3382.6800f,51.2600f),new Vector3(14.7200f,-3.9900f,88.2900f)),
                    new EventLoot("ch_prop_box_ammo01a",new Vector3(-74.3100f,3389.1300f,54.5500f),new Vector3(13.7200f,4.2300f,57.6600f)),
                    new EventLoot("h4_prop_h4_box_ammo03a",new Vector3(-40.1400f,3389.1600f,46.5700f),new Vector3(-13.7400f,4.5200f,-110.3800f)),
                    new EventLoot("prop_box_ammo04a",new Vector3(-15.4100f,3320.7900f,39.8100f),new Vector3(2.4800f,-3.1700f,173.7000f)),
                    new EventLoot("prop_box_wood01a",new Vector3(-13.4300f,3301.8100f,40.8300f),new Vector3(-4.4500f,-4.6700f,-80.0400f)),
                    new EventLoot("prop_box_wood01a",new Vector3(11.2800f,3306.8700f,38.8800f),new Vector3(-2.3400f,4.3600f,10.9900f)),
                    new EventLoot("prop_box_wood02a_mws",new Vector3(-3.3600f,3330.1000f,38.6600f),new Vector3(4.3000f,-2.0700f,140.7900f)),
                    new EventLoot("prop_box_wood02a_pu",new Vector3(-24.4200f,3358.5500f,41.0200f),new Vector3(-5.5000f,6.3900f,-60.5900f)),
                    new EventLoot("prop_box_wood03a",new Vector3(-95.2000f,3383.9400f,58.9200f),new Vector3(-10.7800f,-4.7500f,-126.8100f)),
                    new EventLoot("prop_box_wood05a",new Vector3(-31.4100f,3315.4300f,44.3600f),new Vector3(8.3400f,-6.2700f,101.7000f)),
                    new EventLoot("prop_box_wood08a",new Vector3(-29.7800f,3337.1400f,42.2700f),new Vector3(-12.4000f,9.3500f,-40.3300f)),
                    new EventLoot("prop_cs_rub_box_01",new Vector3(-47.4400f,3352.5500f,44.9700f),new Vector3(11.5100f,-6.8100f,-107.0600f)),
                    new EventLoot("prop_ld_suitcase_01",new Vector3(-95.2900f,3400.42f,61.2600f),new Vector3(-70.7200f,-134.3900f,40.6400f)),
                    new EventLoot("prop_suitcase_01",new Vector3(-101.3900f,3411.4200f,65.9700f),new Vector3(-68.6300f,-169.9200f,28.8900f)),
                    new EventLoot("prop_suitcase_01b",new Vector3(-82.7400f,3400.5600f,58.4400f),new Vector3(-71.6100f,179.5800f,48.6100f))
                },
                new List<EventVehicle>(),
                new List<EventPed>()

            ),
            new Event(EventType.CrashedCargo,"crashed_5",                   //Name                                                
                new Vector3(2175.6343f, 5054.68f, 42.39664f),            //Positon
                BlipSprite.Crashed,                                       //Sprite
                BlipColor.Yellow,                                       //Color
                "Crashed plane",                                        //Text
                1200000,                                                //Interval
                50,                                                     //Chance
                new List<EventLoot>                                     //Lootables
                {
                    new EventLoot("prop_suitcase_01d",new Vector3(2144.5000f, 5048.5500f, 47.0300f),new Vector3(-89.4000f, -81.6300f, -31.9200f)),
                    new EventLoot("prop_suitcase_01c",new Vector3(2182.0400f, 5063.9600f, 43.3400f),new Vector3(-83.5100f, 109.7100f, -83.5800f)),
                    new EventLoot("prop_suitcase_01b",new Vector3(2204.8800f, 5073.8200f, 47.0000f),new Vector3(-84.6900f, 151.3300f, -24.5700f)),
                    new EventLoot("prop_ld_suitcase_02",new Vector3(2219.3200f, 5063.7000f, 46.6400f),new Vector3(86.4400f, 157.1200f, -136.6000f)),
                    new EventLoot("prop_ld_suitcase_01",new Vector3(2208.4000f, 5086.5500f, 48.1000f),new Vector3(6.7000f, -3.4200f, 9.9300f)),
                    new EventLoot("hei_prop_hei_ammo_single",new Vector3(2283.5600f, 5079.3000f, 46.2600f),new Vector3(-4.1900f, 8.2800f, -143.0100f)),
                    new EventLoot("h4_prop_h4_box_ammo_02a",new Vector3(2255.3500f, 5102.7900f, 48.5300f),new Vector3(-0.0500f, -8.7500f, 141.7400f)),
                    new EventLoot("h4_prop_h4_box_ammo03a",new Vector3(2259.8300f, 5083.8700f, 45.6800f),new Vector3(0.1300f, -6.3500f, 96.7100f)),
                    new EventLoot("prop_boxpile_04a",new Vector3(2202.1100f, 5063.3400f, 47.1400f),new Vector3(-15.2300f, 6.1000f, -159.3700f)),
                    new EventLoot("prop_box_wood05a",new Vector3(2190.5400f, 5062.5200f, 46.0800f),new Vector3(13.0500f, -6.2700f, 19.8800f)),
                    new EventLoot("hei_prop_heist_wooden_box",new Vector3(2178.0800f, 5056.7200f, 42.8900f),new Vector3(6.2400f, -87.0400f, -101.5600f)),
                    new EventLoot("ch_prop_toolbox_01a",new Vector3(2148.5200f, 5050.8400f, 42.4300f),new Vector3(0.0200f, -4.4100f, 52.9200f)),
                    new EventLoot("prop_box_wood02a_mws",new Vector3(2131.5800f, 5049.1700f, 43.2300f),new Vector3(-0.2000f, -0.0600f, 68.9000f)),
                    new EventLoot("prop_box_wood02a_pu",new Vector3(2237.1200f, 5113.4600f, 51.6300f),new Vector3(-8.7000f, 11.8500f, -123.7900f)),
                    new EventLoot("prop_boxpile_04a",new Vector3(2259.2000f, 5053.1100f, 44.5200f),new Vector3(-4.0400f, -1.6800f, 175.4200f)),
                    new EventLoot("prop_boxpile_04a",new Vector3(2228.7600f, 5033.4100f, 44.5200f),new Vector3(0.9700f, -2.8400f, 84.9800f)),
                    new EventLoot("prop_box_tea01a",new Vector3(2226.1800f, 5057.5600f, 45.7700f),new Vector3(5.8200f, -0.9400f, 32.8700f)),
                    new EventLoot("prop_box_ammo04a",new Vector3(2214.9600f, 5112.5800f, 50.9300f),new Vector3(1.0600f, -2.3300f, 26.7900f)),
                },
                new List<EventVehicle>(),
                new List<EventPed>()

            ),
            new Event(EventType.Dealer,
                "dealer_0",
                new Vector3(570.1700f, -717.6500f, 12.3900f),
                BlipSprite.Brawling,
                BlipColor.Green,
                "Dealer", 
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>
                {
                    new EventVehicle(VehicleHash.Tornado,new Vector3(570.1700f, -717.6500f, 12.3900f),new Vector3(-0.2600f,1.0200f,104.5100f),true,false,new List<VehicleDoorIndex>
                    {
                        VehicleDoorIndex.BackRightDoor
                    },0f)
                },
                new List<EventPed>
                {
                    new EventPed(PedHash.RsRanger01AMY,new Vector3(575.5800f, -719.5300f, 11.3700f),new Vector3(0.0000f,0.0000f,-106.6800f),Z_Settings.Z_type.Dealer)
                }
            ),
            new Event(EventType.Dealer,
                "dealer_1",
                new Vector3(3725.4800f, 3806.4200f, 6.3300f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer",
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>
                {
                    new EventVehicle(VehicleHash.Schafter7,new Vector3(3761.7700f, 3817.7900f, 3.4020f),new Vector3(0.1600f,21.9400f,-15.0300f),false,false,new List<VehicleDoorIndex>(),0f)
                },
                new List<EventPed>
                {
                    new EventPed(PedHash.SwatSMM01,new Vector3(3730.6300f, 3809.6600f, 5.1200f),new Vector3(0.0000f,0.0000f,113.2400f),Z_Settings.Z_type.Dealer)
                }
            ),
            new Event(EventType.Dealer,
                "dealer_2",
                new Vector3(2192.7200f, 2202.8700f, 114.3100f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer", 
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>
                {
                    new EventVehicle(VehicleHash.Journey,new Vector3(2198.6600f, 2202.3900f, 114.5700f),new Vector3(-4.2900f,-13.1500f,-25.1100f),false,false,new List<VehicleDoorIndex>(),0f)
                },
                new List<EventPed>
                {
                    new EventPed(PedHash.Sheriff01SFY,new Vector3(2195.1200f, 2206.3300f, 112.9600f),new Vector3(0.0000f,0.0000f,151.3300f),Z_Settings.Z_type.Dealer)
                }
            ),
            new Event(EventType.Dealer,
                "dealer_3",
                new Vector3(468.4900f, 2918.4600f, 41.6000f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer",
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>
                {
                    new EventVehicle(VehicleHash.Journey,new Vector3(465.3700f, 2915.5000f, 42.1600f),new Vector3(1.8700f,0.2400f,-149.8300f),false,false,new List<VehicleDoorIndex>(),0f)
                },
                new List<EventPed>
                {
                    new EventPed(PedHash.Dealer01SMY,new Vector3(468.9900f, 2919.9500f, 41.5400f),new Vector3(0.0000f,0.0000f,-68.6800f),Z_Settings.Z_type.Dealer)
                }
            ),
            new Event(EventType.Dealer,
                "dealer_4",
                new Vector3(1664.096f, 4515.5884f, 34.897804f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer",
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>
                {
                    new EventVehicle(VehicleHash.Xls,new Vector3(1663.853f, 4498.808f, 32.3638f),new Vector3(1.6018542f, 10.19586f, -94.09988f),false,false,new List<VehicleDoorIndex>(),0f)
                },
                new List<EventPed>
                {
                    new EventPed(PedHash.ChiCutscene01GMY,new Vector3(1660.6047f, 4493.6836f, 32.163548f),new Vector3(0.0f, -0.0f, -98.470985f),Z_Settings.Z_type.Dealer),
                    new EventPed(PedHash.ChiNorthy01GMY,new Vector3(1660.5117f, 4502.4604f, 33.54321f),new Vector3(0.0f, -0.0f, -14.595839f),Z_Settings.Z_type.Dealer)

                }
            ),
            new Event (EventType.Dealer,
                "dealer_5",
                new Vector3(-937.5983f, 1731.9197f, 181.44641f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer",
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>
                {
                    new EventVehicle(VehicleHash.Guymas,new Vector3(-942.60406f, 1735.8073f, 181.51929f),new Vector3(3.360691f, -15.842512f, -179.2986f),false,false,new List<VehicleDoorIndex>(),0f)
                },
                new List<EventPed>
                {
                    new EventPed(PedHash.ChinKorean01GMY,new Vector3(-941.30585f, 1734.2563f, 180.8587f),new Vector3(0.0f, -0.0f,-132.20894f),Z_Settings.Z_type.Dealer)
                }
            ),
            new Event (EventType.Dealer,
                "dealer_6",
                new Vector3(-1606.8242f, 3167.1074f, 30.07487f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer",
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>
                {
                },
                new List<EventPed>
                {
                        new EventPed(PedHash.FresAbiri01SMM,new Vector3(-1609.7275f, 3169.1448f, 29.135416f),new Vector3(0.0f, -0.0f,-150.13649f),Z_Settings.Z_type.Dealer)
                    }
            ),
            new Event (EventType.Dealer,
                "dealer_7",
                new Vector3(27.276615f, 6215.5522f, 30.540916f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer",
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>
                {
                    new EventVehicle(VehicleHash.Baller7,new Vector3(40.157948f, 6214.578f, 31.479591f),new Vector3(-0.8263895f, -0.71115655f, 28.178051f),false,false,new List<VehicleDoorIndex>(),1000f),
                    new EventVehicle(VehicleHash.Sentinel2,new Vector3(38.72758f, 6205.7505f, 31.030333f),new Vector3(-0.14361478f, -0.07732202f, 107.609474f),false,false,new List<VehicleDoorIndex>(),1000f)
                },
                new List<EventPed>
                {
                    new EventPed(PedHash.CarBuyerCutscene,new Vector3(29.82115f, 6215.665f, 30.521358f),new Vector3(0.0f, 0.0f, 70.8173f),Z_Settings.Z_type.Dealer)
                }
            ),
            new Event (EventType.Dealer,
                "dealer_8",
                new Vector3(1999.2164f, 6245.2407f, 45.202045f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer",
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>
                {
                },
                new List<EventPed>
                {
                    new EventPed(PedHash.Sheriff01SFY,new Vector3(1997.4799f, 6246.2305f, 45.168762f),new Vector3(0.0f, -0.0f,114.34266f),Z_Settings.Z_type.Dealer)

                }
            ),
            new Event (EventType.Dealer,
                "dealer_9",
                new Vector3(-2013.1676f, 758.53436f, 153.71063f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer",
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>()
                {
                    new EventVehicle(VehicleHash.Economer,new Vector3(-2011.2021f, 759.3369f, 154.92441f),new Vector3(4.8179197f, -4.1521955f, -6.9211907f),false,false,new List<VehicleDoorIndex>(),0)
                },
                new List<EventPed>
                {
                    new EventPed(PedHash.Bikehire01,new Vector3(-2015.5165f, 760.9995f, 153.97104f),new Vector3(0.0f, -0.0f, 81.86127f),Z_Settings.Z_type.Dealer)
                }
            ),
            new Event (EventType.Dealer,
                "dealer_10",
                new Vector3(-1839.2949f, -1254.1283f, 7.620784f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer",
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>(),
                new List<EventPed>
                {
                    new EventPed(PedHash.Dealer01SMY,new Vector3(-1840.1882f, -1254.1111f, 7.611248f),new Vector3(0.0f, 0.0f, 41.390793f),Z_Settings.Z_type.Dealer)
                }
            ),
            new Event (EventType.Dealer,
                "dealer_11",
                new Vector3(-1336.0289f, -3043.9045f, 12.944444f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer",
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>
                {
                    new EventVehicle(VehicleHash.Seminole,new Vector3(-1335.5261f, -3048.3518f, 13.809262f),new Vector3(-0.06697385f, 0.00017357299f, -103.909996f),false,false,new List<VehicleDoorIndex>(),0f)
                },
                new List<EventPed>
                {
                    new EventPed(PedHash.Shopkeep01,new Vector3(-1336.1465f, -3044.1116f, 12.943778f),new Vector3(-0.0f, -0.0f, -30.377428f),Z_Settings.Z_type.Dealer)
                }
            ),
            new Event (EventType.Dealer,
                "dealer_12",
                new Vector3(485.42215f, -2827.3613f, 2.664233f),
                BlipSprite.Brawling,
                BlipColor.Blue3,
                "Dealer",
                300000,
                0,
                new List<EventLoot>(),
                new List<EventVehicle>(),
                new List<EventPed>
                {
                    new EventPed(PedHash.Dealer01SMY,new Vector3(484.8172f, -2827.5547f, 1.7655103f),new Vector3(0.0f, 0.0f, -73.42287f),Z_Settings.Z_type.Dealer)
                }
            )
        };
        randType = new Random();
        randCount = new Random();

        // Must run after the list is built; it replaces each event's chance and interval according
        // to its type.
        InitEvents();
        // From here on OnTick runs every frame, and its first call performs the one-time cleanup.
        Tick += OnTick;
    }


    /// <summary>
    /// Sets the spawn tuning by type and ignores the per-event constructor values. The default
    /// branch gives chance 0, and since the roll is never below 0, such an event would spawn only
    /// on a roll of exactly 0.
    /// </summary>
    private void InitEvents()
    {
        foreach (Event ev in events)
        {
            switch (ev.eventType)
            {
                case EventType.CrashedCargo:
                    // Crash: 3 against a roll of 0 to 100 inclusive gives 4 winning values out of
                    // 101, about 4% per check, with a check every 900000 ms.
                    ev.spawnChance = 3;
                    ev.Interval = 900000;
                    break;
                case EventType.Dealer:
                    // Dealer: winning rolls are 0 to 5, 6 of 101 values, about 6% per check every
                    // 300000 ms.
                    ev.spawnChance = 5;
                    ev.Interval = 300000;
                    break;
                default:
                    ev.spawnChance = 0;
                    ev.Interval = 300000;
                    break;

            }
        }
    }
    /// <summary>
    /// Pool that dealers draw three distinct demands from. Each name is also used as a texture name
    /// in the "zombimod" dictionary. It must hold at least three entries and must not contain
    /// "Dealer box", which InitSecondaryMenu adds as its own key.
    /// </summary>
    List<string> DealerWantingSources = new List<string>()
    {
        "Bottle",
        "Matches",
        "Cloth",
        "Plastic",
        "Alcohol",
        "Electronic",
        "Metal",
        "Weapon parts",
        "Wood",
        "Raw food",
        "Water",
        "Vehicle parts",
        "Bandage",
        "Armor",
        "Battery",
        "Vehicle repair kit",
        "Clean water",
        "Junk food",
        "Cooked food",
        "Silencer"
    };
    //-------------------------------------------------Dealer------------------------------------------------------------------------
    private void InitDealerMenu()
    {
        // Requires currentEventPed to be non-null. The texture name is only set for exactly three
        // demands; any other count leaves it empty.
        string texture = "";
        int wantedCount = currentEventPed.WantedSources.Count;
        switch (wantedCount)
        {
            case 3:
                texture = "DealerMenu";
                break;

        }

        Sprite menuPanel = new Sprite("zombimod",
                                      texture,
                                      SizeF.Empty, PointF.Empty);
        // Example at 1920x1080: 1279.87 by 719.93.
        menuPanel.Size = new SizeF(Screen.Resolution.Width * 0.6666f, Screen.Resolution.Height * 0.6666f);
        foreach(WantedSource wantedSource in currentEventPed.WantedSources)
        {
            int playerHasCount = 0;
            // Checks for the key first so that the indexer on the next line cannot throw for an
            // item the player has never had. A missing item counts as 0.
            if (JsonDatas.ZombiModDatas.Player.Backpack.Items.Any(s => s.Key == wantedSource.SourceType))
            {
                playerHasCount = JsonDatas.ZombiModDatas.Player.Backpack.Items[wantedSource.SourceType].Count;
            }
            // Example: the backpack holds 2 Metal and the dealer wants 3, giving "2/3".
            wantedSource.CountText.Text = playerHasCount.ToString() + "/" + wantedSource.Count.ToString();
        }
    }
    /// <summary>
    /// Draws with sprites and texts built at spawn, so it has to be called on every frame the menu
    /// should appear, and it needs currentEventPed to be non-null.
    /// </summary>
    private void DrawDealerMenu()
    {
        foreach(WantedSource wantedSource in currentEventPed.WantedSources)
        {
            wantedSource.Logo.Draw();
            wantedSource.CountText.Draw();
        }
        currentEventPed.GivingSource.Logo.Draw();
    }

    /// <summary>
    /// Loot sequence, advanced once per tick by the switch at the end of OnTick, in this order:
    /// None, StartGoTo, GoingTo, StartTurnToLoot, TurnToLoot, StartLooting, Looting, End, then back
    /// to None. Each Start state issues a task once and moves on to its waiting state. A waiting
    /// state either advances or drops back when its condition fails.
    /// </summary>
    public enum LootState
    {
        None,
        StartGoTo,
        GoingTo,
        StartTurnToLoot,
        TurnToLoot,
        StartLooting,
        Looting,
        End
    }
    /// <summary>
    /// Anything other than None blocks new loot prompts. It is set back to None by End or by
    /// cancelling with a movement input.
    /// </summary>
    public LootState lootState = LootState.None;
    /// <summary>
    /// The prop being looted. It is read in the turn states and marked looted in End, so it must
    /// stay non-null from StartGoTo on.
    /// </summary>
    EventLoot currentLoot = null;
    /// <summary>
    /// Game time at which the pickup animation started, used in Looting as a fallback timeout.
    /// </summary>
    public  int animTime = Game.GameTime;
    EventType currentLootEventType = EventType.CrashedCargo;
    /// <summary>
    /// Set to the last dealer the player stood within 2 of, and not cleared when the player walks
    /// away. InitDealerMenu and DrawDealerMenu read it.
    /// </summary>
    public EventPed currentEventPed = null;
    public SecondaryMenu EventSMenu= new SecondaryMenu();
    /// <summary>
    /// The raycast hit point on the chosen prop. It lies within 1 of the player when chosen, and
    /// the walk states aim for it.
    /// </summary>
    Vector3 PosToGoForLoot = Vector3.Zero;
    /// <summary>
    /// The first call does the one-time cleanup, even when zombies are disabled. After that, each
    /// tick handles active and inactive events, then the spawn timers, then one step of the loot
    /// sequence.
    /// </summary>
    private void OnTick(object sender, EventArgs e)
    {
        // Persistent props and IPLs can still be in the world when the script starts. This removes
        // every event IPL, deletes whatever prop sits within 0.01 of each loot spot, and deletes
        // any tracked prop, so the first activation creates fresh ones.
        if(!init)
        {
            foreach (Event ev in events)
            {
                if (Function.Call<bool>(Hash.IS_IPL_ACTIVE, ev.Name))
                {
                    Function.Call(Hash.REMOVE_IPL, ev.Name);
                }
                foreach(EventLoot eventLoot in ev.Lootables)
                {
                    eventLoot.isLooted = false;
                    Prop p = World.GetClosestProp(eventLoot.Position, 0.01f);
                    if ((p != null) && (p != eventLoot.Prop))
                    {
                        p.Delete();
                    }
                    if(eventLoot.Prop != null)
                    {
                        eventLoot.Prop.Delete();
                    }
                }
            }
            init = true;
        }
        // Returning here freezes everything, including the spawn timers and the loot sequence,
        // until zombies are enabled again.
        if (!Zombies.IsZombiesEnabled) return;
        foreach (Event evnt in events)
        {
            // The active branch creates missing entities and handles player interaction; the else
            // branch tears everything down.
            if ((evnt.isActive) )
            {
                if (evnt.EventBlip == null)
                {
                    evnt.EventBlip = World.CreateBlip(evnt.Position);
                    evnt.EventBlip.Sprite = evnt.EventBlipSprite;
                    // Dealer blips are always green, whatever colour the event table gives them;
                    // other types use their own colour.
                    evnt.EventBlip.Color = evnt.eventType switch 
                    {
                        EventType.Dealer => BlipColor.Green,
                        _ => evnt.EventBlipColor, 
                    };
                    evnt.EventBlip.Name = evnt.BlipName;
                }
                foreach (EventLoot eventLoot in evnt.Lootables)
                {
                    // Also covers a prop deleted by the game or by teardown, because the reference
                    // is kept and only Exists() tells that it is gone.
                    if ((eventLoot.Prop == null) || !eventLoot.Prop.Exists())
                    {
                        // If creation fails, Prop stays null and the next tick tries again.
                        Prop p = World.CreateProp(eventLoot.ModelName, eventLoot.Position
                            , eventLoot.Rotation, false, false);
                        if (p != null)
                        {
                            // Frozen and persistent, so the game neither moves nor cleans up the
                            // prop. Its transform is written again after freezing.
                            p.IsPositionFrozen = true;
                            p.IsPersistent = true;
                            p.Position = eventLoot.Position;
                            p.Rotation = eventLoot.Rotation;
                            eventLoot.Prop = p;
                        }
                    }
                    else
                    {
                        // Shows a prompt only within 4 of an unlooted prop and only while no loot
                        // sequence is running, so one loot can be in progress at a time.
                        if (DracarysModHelper.player.Position.DistanceTo(eventLoot.Prop.Position) < 4
                            && !eventLoot.isLooted
                            && lootState == LootState.None)
                        {
                            // Casts from the player to the prop against objects only and ignores
                            // the player's own entity. This tells whether the prop is the first
                            // object in the way.
                            RaycastResult raycast = World.Raycast(DracarysModHelper.player.Position, eventLoot.Prop.Position, IntersectFlags.Objects, DracarysModHelper.player);
                            // Needs the ray to hit this prop, not another object, at a point
                            // within 1 of the player. The chosen point is therefore already close
                            // to where the player stands.
                            if (raycast.DidHit && raycast.HitEntity == eventLoot.Prop && DracarysModHelper.player.Position.DistanceTo(raycast.HitPosition) < 1f)
                            {
                                DracarysModHelper.HelpTextThisFrame(eventLoot.Prop.Position, "Press  ~INPUT_CONTEXT~to loot");
                                // A just-pressed check fires on one frame only. It records the
                                // target and starts the sequence, which runs from the next switch
                                // step.
                                if (Game.IsControlJustPressed(Control.Context))
                                {
                                    PosToGoForLoot = raycast.HitPosition;
                                    lootState = LootState.StartGoTo;
                                    currentLoot = eventLoot;
                                    currentLootEventType = evnt.eventType;
                                }
                            }

                        }
                    }
                }
                foreach (EventVehicle eventVehicle in evnt.Vehicles)
                {
                    if ((eventVehicle.Vehicle == null) || !eventVehicle.Vehicle.Exists())
                    {
                        // Missing vehicles are created only while the player is within 100 of the
                        // event position; farther away they stay missing until the player comes
                        // closer.
                        if (DracarysModHelper.player.Position.DistanceTo(evnt.Position) > 100) continue;
                        Vehicle v = World.CreateVehicle(eventVehicle.VehicleModel
                            , eventVehicle.Position);
                        // Frozen vehicles cannot be pushed away from their scene. Locked ones
                        // can't be entered unless canBeDriven is set.
                        v.IsPositionFrozen = eventVehicle.isPositionFrozen;
                        v.IsPersistent = true;
                        v.Position = eventVehicle.Position;
                        v.Rotation = eventVehicle.Rotation;
                        // 15 is the top of the game's dirt range, so the vehicle looks fully
                        // dirty.
                        v.DirtLevel = 15;
                        v.LockStatus = eventVehicle.canBeDriven ? VehicleLockStatus.Unlocked : VehicleLockStatus.Locked;
                        // Each listed door is opened without detaching it, in the order given.
                        // dealer_0 opens one rear door.
                        if (eventVehicle.DoorsToOpen.Count > 0)
                        {
                            foreach (var door in eventVehicle.DoorsToOpen)
                            {
                                v.Doors[door].Open(false, false);
                            }
                        }
                        // Copied from the table, so a value of 0 gives a vehicle with a dead
                        // engine.
                        v.EngineHealth = eventVehicle.EngineHealth;
                        eventVehicle.Vehicle = v;
                    }
                }
                foreach(EventPed eventPed in evnt.Peds)
                {
                    // Only a null reference triggers a spawn. A ped that still exists, dead or
                    // alive, goes to the trade branch instead.
                    if((eventPed.Ped == null))
                    {
                        // Same 100 radius as the vehicles. The continue skips only this ped, and
                        // it is tried again on a later tick.
                        if (DracarysModHelper.player.Position.DistanceTo(evnt.Position) > 100) continue;
                        switch (eventPed.Type)
                        {
                            case Z_Settings.Z_type.Dealer:
                                // The rotation's Z is used as the spawn heading, and then the full
                                // rotation and a computed heading are written again.
                                Ped p = World.CreatePed(eventPed.Model, eventPed.Position, eventPed.Rotation.Z);
                                if (p == null) continue;
                                // Keeps the ped from reacting to world events on its own, so it
                                // stays at its spot for the trade.
                                p.BlockPermanentEvents = true;
                                p.IsPersistent = true;
                                p.Position = eventPed.Position;
                                p.Rotation = eventPed.Rotation;
                                p.Heading = DracarysModHelper.RotationToHeading(eventPed.Rotation);
                                // The trade branch and teardown check this group. A dealer that
                                // leaves it is skipped for trading and is not deleted by teardown.
                                p.RelationshipGroup = RelationShips.DealerGroup;
                                p.Task.LookAt(DracarysModHelper.player);
                                eventPed.Ped = p;
                                
                                // A new list replaces any demands from an earlier spawn of this
                                // ped.
                                eventPed.WantedSources = new List<WantedSource>();
                                float size = 130f;
                                float PANEL_WIDTH = Screen.Resolution.Width * 0.66666f;
                                float PANEL_HEIGHT = Screen.Resolution.Height * 0.66666f;
                                // Fixed at three. The offsets below are defined only for three;
                                // any other count would leave both offsets at 0 and stack all
                                // icons on one point.
                                int SourcesCount = 3;
                                float xOffset = 0f;
                                float xOffsetText = 0f;
                                switch (SourcesCount)
                                {
                                    case 3:
                                        xOffset = 178.6488f;
                                        xOffsetText =268f;
                                        break;
                                }
                                // Icons start one offset left of the panel's half width and step
                                // right by the same amount. At 1920x1080 the icon x values are
                                // 461.34, 639.99 and 818.64, and the count text x values are 692,
                                // 960 and 1228.
                                float posX = PANEL_WIDTH / 2 - xOffset;
                                float posXText = Screen.Resolution.Width / 2 - xOffsetText;
                                // A working copy, so that removing drawn names does not change the
                                // shared pool.
                                List<string> listSources = DealerWantingSources.ToList();
                                for (int i = 0; i < SourcesCount; i++)
                                {
                                    WantedSource wsource = new WantedSource();

                                    // Draws without replacement: each chosen name is removed, so
                                    // the three demands are always distinct.
                                    string source = listSources[DracarysModHelper.rand.Next(0, listSources.Count)];
                                    listSources.Remove(source);
                                    int count = 0;
                                    // Next(1, 4) gives 1, 2 or 3 of each item.
                                    count = DracarysModHelper.rand.Next(1, 4);

                                    // The source name doubles as the texture name. At 1080 height
                                    // the icon y is 719.99 / 2 - 123.321, about 236.67.
                                    Sprite logo = new Sprite("zombimod", source, new SizeF(size, size), new PointF(posX, PANEL_HEIGHT / 2 - 123.321f));
                                    logo.Centered = true;

                                    // Starts at "1/count". InitDealerMenu replaces this with the
                                    // player's real amount.
                                    ScaledText countText = new ScaledText(new PointF(posXText, Screen.Resolution.Height / 2 - 111), "1/" + count.ToString());
                                    countText.Alignment = Alignment.Center;
                                    countText.Scale = 0.7f;
                                    countText.Font = Font.ChaletComprimeCologne;

                                    wsource.SourceType = source;
                                    wsource.Count = count;
                                    wsource.Logo = logo;
                                    wsource.CountText = countText;

                                    eventPed.WantedSources.Add(wsource);

                                    posX += xOffset;
                                    posXText += xOffsetText;
                                }


                                // Serves as the texture name, the reward name, and the last recipe
                                // key that InitSecondaryMenu marks "???". At 1080 height the
                                // reward logo sits at y of about 479.98, below the demands.
                                string GivingKey = "Dealer box";
                                Sprite GivingLogo = new Sprite("zombimod", GivingKey, new SizeF(size, size), new PointF(PANEL_WIDTH / 2, PANEL_HEIGHT / 2 + 119.988f));
                                GivingLogo.Centered = true;
                                eventPed.GivingSource.Name = GivingKey;
                                eventPed.GivingSource.Logo = GivingLogo;

                                // A newly spawned dealer can always trade again.
                                eventPed.isDealDone = false;
                                // Has to come after the demands are filled, because the menu is
                                // built from WantedSources.
                                eventPed.InitSecondaryMenu();
                                break;
                        }
                        
                    }
                    else
                    {
                        // A ped whose group was changed elsewhere is no longer handled as a
                        // dealer: it shows no prompt and allows no trade.
                        if (eventPed.Ped.RelationshipGroup != RelationShips.DealerGroup)
                        {
                            continue;
                        }
                        switch (eventPed.Type)
                        {
                            case Z_Settings.Z_type.Dealer:
                                // The look-at task is issued again whenever the task status
                                // checked here is not in progress, so the dealer keeps tracking
                                // the player.
                                if (eventPed.Ped.GetScriptTaskStatus((ScriptTaskNameHash) 150319005) != ScriptTaskStatus.InProgress)
                                {
                                    eventPed.Ped.Task.LookAt(DracarysModHelper.player);
                                }
                                // The dealer under 2 becomes currentEventPed even if its deal is
                                // already done or it is dead.
                                if (DracarysModHelper.Dist(DracarysModHelper.player, eventPed.Ped,false) < 2f)
                                {
                                    currentEventPed = eventPed;
                                    if (!eventPed.isDealDone && eventPed.Ped.IsAlive)
                                    {
                                        DracarysModHelper.HelpTextThisFrame("Press ~INPUT_CONTEXT~ to Accept the deal");
                                        eventPed.SMenu.Draw();

                                        // A held check, not a just-pressed one. While held, the
                                        // check runs every tick, so a failed trade repeats the
                                        // subtitle until the key is released or the items are
                                        // present.
                                        if (Game.IsControlPressed(Control.Context))
                                        {
                                            // Every demand needs its key in the backpack with at
                                            // least Count items. Example: Metal 3 wanted and 2
                                            // held fails; a missing key fails as well.
                                            bool CanDo = true;
                                            foreach (WantedSource wantedSource in currentEventPed.WantedSources)
                                            {
                                                if (JsonDatas.ZombiModDatas.Player.Backpack.Items.Any(s => s.Key == wantedSource.SourceType))
                                                {
                                                    if (JsonDatas.ZombiModDatas.Player.Backpack.Items[wantedSource.SourceType].Count < wantedSource.Count)
                                                    {
                                                        CanDo = false;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    CanDo = false;
                                                    break;
                                                }
                                            }
                                            if (CanDo)
                                            {
                                                // Items are removed only after every demand has
                                                // passed, so a trade is never half paid.
                                                foreach (WantedSource wantedSource in currentEventPed.WantedSources)
                                                {
                                                    JsonDatas.AddRemoveLoot(wantedSource.SourceType, wantedSource.Count, false);
                                                }

                                                WeaponHash WeaponGive = DealerWeapons[DracarysModHelper.rand.Next(0,DealerWeapons.Count)];
                                                bool equipWeapon = true;
                                                string lootName = "";
                                                string NotifyText = "";

                                                // A weapon the player lacks is given with 5 rounds
                                                // and equipped.
                                                if (!DracarysModHelper.player.Weapons.HasWeapon(WeaponGive))
                                                {
                                                    DracarysModHelper.player.Weapons.Give(WeaponGive,5, true, false);                                                   
                                                    NotifyText = ConvertedToDisplay[WeaponGive.ToString()];


                                                }
                                                else
                                                {
                                                    // An owned firearm gets 30 extra rounds. An owned
                                                    // melee weapon, which has no ammo to add, falls
                                                    // through to an item reward instead.
                                                    if (DracarysModHelper.player.Weapons[WeaponGive].Group != WeaponGroup.Melee)
                                                    {
                                                        DracarysModHelper.player.Weapons[WeaponGive].Ammo += 30;                                                       
                                                        NotifyText = ConvertedToDisplay[WeaponGive.ToString()] + " Ammo : 30";

                                                    }
                                                    else
                                                    {
                                                        // equipWeapon false means no weapon is equipped,
                                                        // because the reward was backpack items rather
                                                        // than a weapon.
                                                        equipWeapon = false;
                                                        // Picks a random key already in the backpack, so the
                                                        // reward is more of something the player has.
                                                        // Example: with Metal, Cloth and Wood held, Cloth
                                                        // might be chosen, and a roll of 4 adds 4 Cloth.
                                                        lootName = JsonDatas.ZombiModDatas.Player.Backpack.Items.ElementAt(DracarysModHelper.rand.Next(0, JsonDatas.ZombiModDatas.Player.Backpack.Items.Count)).Key;

                                                        // Next(1, 6) gives 1 to 5 items.
                                                        int loot = DracarysModHelper.rand.Next(1, 6);
                                                        NotifyText = lootName + " : " + loot.ToString();

                                                        JsonDatas.AddRemoveLoot(lootName, loot, true);
                                                    }
                                                }
                                                if (equipWeapon)
                                                {
                                                    DracarysModHelper.SetCurrentWeapon(DracarysModHelper.player, WeaponGive);
                                                }
                                                DracarysModHelper.Notify(NotifyText) ;
                                                // Marks the deal done so the prompt and menu stop.
                                                // The break then leaves the ped-type switch, and the
                                                // foreach goes on to the next ped.
                                                eventPed.isDealDone = true;
                                                break;
                                            }
                                            else
                                            {
                                                DracarysModHelper.ShowSubtitle("You don't have all the required elements", 2500);
                                            }
                                        }

                                    }
                                }
                                break;
                        }
                    }   
                }
            }
            else
            {
                // Runs on every tick while the event is inactive, removing the blip and all event
                // entities.
                if (evnt.EventBlip != null)
                {
                    evnt.EventBlip.Delete();
                    evnt.EventBlip = null;
                }
                // Clearing isLooted here means each new activation starts with every prop
                // lootable.
                foreach (EventLoot eventLoot in evnt.Lootables)
                {
                    eventLoot.isLooted = false;
                    if (eventLoot.Prop != null)
                    {
                        eventLoot.Prop.Delete();
                    }
                }
                foreach (EventVehicle eventVehicle in evnt.Vehicles)
                {
                    // Also removes a vehicle, other than the tracked one, that sits within 1 of
                    // the vehicle's spawn point, so the next activation starts with an empty spot.
                    Vehicle closestVehicle = World.GetClosestVehicle(eventVehicle.Position,1f);
                    if(closestVehicle != null && closestVehicle != eventVehicle.Vehicle)
                    {
                        closestVehicle.Delete();
                    }
                    if (eventVehicle.Vehicle != null)
                    {
                        eventVehicle.Vehicle.Delete();
                    }
                }
                foreach(EventPed eventPed in evnt.Peds)
                {
                    if(eventPed.Ped != null)
                    {
                        switch (eventPed.Type)
                        {
                            case Z_Settings.Z_type.Dealer:
                                // Only a dealer still in DealerGroup, or a dead one, is deleted. A
                                // living ped that left the group stays in the world.
                                if (eventPed.Ped.RelationshipGroup == RelationShips.DealerGroup || eventPed.Ped.IsDead)
                                {
                                    eventPed.Ped.Delete();                                  
                                }
                                break;
                        }
                    }
                    // The reference is dropped in every case, so the next activation spawns a
                    // fresh dealer with new demands.
                    eventPed.Ped = null;
                }
            }

            // Each Interval the event gets one decision, either a spawn roll or a removal check,
            // and then the timer restarts whatever the outcome.
            if (Game.GameTime - evnt.SpawnedTime > evnt.Interval)
            {
                if (!evnt.isActive)
                {
                    // No event starts while another of its type is live, so crashes and dealers
                    // each run at most one new event at a time, independently of each other.
                    if (!events.Any(ev => (ev.eventType == evnt.eventType) && ev.isActive))
                    {
                        // Next(0, 101) returns 0 to 100 inclusive, and the event starts when the
                        // roll is less than or equal to spawnChance.
                        int rand = DracarysModHelper.rand.Next(0, 101);
                        if (rand <= evnt.spawnChance)
                        {

                            // Loading the IPL is what makes isActive true, so entities and the
                            // blip appear on a following tick through the active branch.
                            Function.Call(Hash.REQUEST_IPL, evnt.Name);
                            string message = "";
                            switch (evnt.eventType)
                            {
                                case EventType.Dealer:
                                    message = "A new dealer has appeared";break;
                                case EventType.CrashedCargo:
                                    message = "A new cargo plane has just crashed"; break;
                            }
                            DracarysModHelper.Notify(message);
                        }
                    }
                }
                else
                {
                    // An active event is removed only when the player is more than 100 away, or
                    // more than 50 away with the spot off camera. Example: 70 away and off camera
                    // is removed; 70 away and on camera stays for another interval; 120 away is
                    // removed regardless.
                    if (DracarysModHelper.player.Position.DistanceTo(evnt.Position) > 100 || (DracarysModHelper.player.Position.DistanceTo(evnt.Position) > 50 && !DracarysModHelper.IsPositionInCamera(evnt.Position)))
                    {
                        Function.Call(Hash.REMOVE_IPL, evnt.Name);
                    }
                }
                evnt.SpawnedTime = Game.GameTime;
            }
        }
        // One step per tick. The sequence keeps running even if the player has walked away from
        // the event.
        switch (lootState)
        {
            // Walks straight to the hit point with no timeout (-1), keeping the current heading.
            case LootState.StartGoTo:
                DracarysModHelper.player.Task.GoStraightTo(PosToGoForLoot, -1, DracarysModHelper.player.Heading);
                lootState = LootState.GoingTo;
                break;
            case LootState.GoingTo:
                // Arrival is within 1 in 2D, which ignores height differences on slopes.
                if(DracarysModHelper.player.Position.DistanceTo2D(PosToGoForLoot) < 1f)
                {
                    lootState = LootState.StartTurnToLoot;
                }
                else
                {
                    // Any of the four movement inputs cancels the walk and clears the task, so the
                    // player keeps control.
                    if (!(!Game.IsControlPressed(Control.MoveUpOnly) &&
                        !Game.IsControlPressed(Control.MoveDownOnly) &&
                        !Game.IsControlPressed(Control.MoveLeftOnly)) ||
                        Game.IsControlPressed(Control.MoveRightOnly))
                    {
                        DracarysModHelper.player.Task.ClearAll();
                        lootState = LootState.None;
                    }
                }
                break;
            // If the player drifted more than 1 from the target, the walk is issued again;
            // otherwise the player turns toward the prop.
            case LootState.StartTurnToLoot:
                if(DracarysModHelper.player.Position.DistanceTo2D(PosToGoForLoot) < 1f)
                {
                    DracarysModHelper.player.Task.TurnTo(currentLoot.Prop.Position);
                    lootState = LootState.TurnToLoot;
                }
                else
                {
                    lootState = LootState.StartGoTo;
                }
                break;
            // Moves on once IsFacingPos accepts the prop with tolerance 30. Otherwise the state
            // returns to StartTurnToLoot, which issues the turn again.
            case LootState.TurnToLoot:
                if (DracarysModHelper.IsFacingPos(DracarysModHelper.player, currentLoot.Prop.Position, 30f))
                {
                    lootState = LootState.StartLooting;
                }
                else
                {
                    lootState = LootState.StartTurnToLoot;
                }
                break;
            // Plays the low pickup clip and records its start time for the fallback timeout in
            // Looting.
            case LootState.StartLooting:
                DracarysModHelper.player.Task.PlayAnimation("pickup_object", "pickup_low");
                lootState = LootState.Looting;
                animTime = Game.GameTime;
                break;
            case LootState.Looting:
                // The sequence moves on once the pickup clip passes 90% of its length, rather than
                // waiting for it to finish fully, or once the clip's length has passed since it
                // started, for a clip cut short (the player hit or ragdolled) reads 0.
                if (DracarysModHelper.player.GetAnimationCurrentTime(new CrClipAsset("pickup_object", "pickup_low")) > 0.9f
                    || Game.GameTime - animTime >= Function.Call<float>(Hash.GET_ANIM_DURATION, "pickup_object", "pickup_low") * 1000f)
                {
                    lootState = LootState.End;
                }
                break;
            // Rewards are drawn and the prop is marked looted in the same tick, and then the
            // sequence returns to None.
            case LootState.End:
                currentLoot.isLooted = true;
                string message = "";
                // Next(0, 4) gives 0 to 3 draws, so a loot can yield nothing.
                int numberOfLoot = DracarysModHelper.rand.Next(0, 4);
                Dictionary<string, int> lootTotals = new Dictionary<string, int>();

                for (int i = 0; i < numberOfLoot; i++)
                {
                    string lootName = "";
                    int countLoot = DracarysModHelper.rand.Next(1, 4);

                    // Each draw picks a name uniformly from CargoLoots and a count of 1 to 3, and
                    // adds it to the backpack at once.
                    lootName = CargoLoots[DracarysModHelper.rand.Next(0, CargoLoots.Count)];
                    JsonDatas.AddRemoveLoot(lootName, countLoot, true);

                    // Draws of the same name are merged for the message. Example: Metal 2, Cloth
                    // 1, Metal 3 gives "Metal : 5" and "Cloth : 1" on separate lines.
                    if (lootTotals.ContainsKey(lootName)) lootTotals[lootName] += countLoot;
                    else lootTotals[lootName] = countLoot;
                }
                foreach (var kvp in lootTotals)
                {
                    message += $"{kvp.Key} : {kvp.Value}\n";
                }

                // An empty message means zero draws, reported as "Nothing found".
                DracarysModHelper.Notify(message == "" ? "Nothing found" : message);
                lootState = LootState.None;
                break;
        }
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {

    }
}
