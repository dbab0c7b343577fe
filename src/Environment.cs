/*
 * Runs several scavenging systems around the player on every game tick while zombies are enabled.
 * These are temporary loot props spawned at random nearby spots, fixed loot spots that respawn on
 * timers, and store shelves that can be searched for random supplies; doors near certain map blips
 * are also unlocked. All timing uses Game.GameTime in milliseconds. The pickup, shelf-search and
 * shelf-explosion state machines each advance at most one step per tick, so every animation or
 * effect spans many ticks. Loot is credited through JsonDatas.AddRemoveLoot and reported with a
 * notification, and the constructor clears props using the temporary-loot models before
 * subscribing OnTick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Threading.Tasks;
using GTA;
using GTA.Math;
using GTA.Native;
using LemonUI;
using LemonUI.Menus;
using static DracarysModHelper;

/// <summary>
/// Script subclass driven only by OnTick; every field below persists across ticks, so a state set
/// on one tick is read and advanced by later ones.
/// </summary>
public class Environment: Script
{
    /// <summary>
    /// Describes one fixed loot spot. With isPickup false, OnTick creates a frozen prop from
    /// PropName and pins it to SpawnPosition; with isPickup true it creates a game pickup of
    /// PickupType that uses PropName as its model. LootObj or PickupObj holds the live entity, and
    /// null means none is currently placed.
    /// </summary>
    public class SpawnableLoot
    {
        public string PropName { get; set; }
        public Prop LootObj { get; set; }
        public string LootType { get; set; }
        public Pickup PickupObj { get; set; }
        public PickupType PickupType { get; set; }
        public int LootCount { get; set; }
        public Vector3 SpawnPosition { get; set; }
        public Vector3 SpawnRotation { get; set; }
        /// <summary>
        /// Respawn delay in milliseconds, read only by the pickup branch of OnTick; prop spots
        /// respawn after a fixed 20 minutes instead.
        /// </summary>
        public int SpawnInterval { get; set; }
        /// <summary>
        /// Game time of the last loot or spawn. The default of -20 * 60000 = -1,200,000 makes
        /// Game.GameTime - SpawnedGameTime exceed the 1,200,000 ms threshold as soon as game time
        /// is above zero, so a new spot is ready on the first approach.
        /// </summary>
        public int SpawnedGameTime { get; set; } = -20 * 60000;
        /// <summary>
        /// Chooses between the prop branch and the pickup branch of the LootList loop in OnTick.
        /// </summary>
        public bool isPickup { get; set; }

        /// <summary>
        /// Parameters map one to one onto the properties. The default pickup type is a hash literal
        /// above int.MaxValue (2,147,483,647), so it is cast with unchecked to wrap into the enum's
        /// int range.
        /// </summary>
        public SpawnableLoot(
            string propName,
            string loottype,
            int count,
            Vector3 spawnPosition,
            Vector3 spawnRotation,
            int spawnInterval,
            bool ispickup = false,
            PickupType pickuptype = unchecked((PickupType)2406513688u))
        {
            PropName = propName;
            LootType = loottype;
            LootCount = count;
            SpawnPosition = spawnPosition;
            SpawnRotation = spawnRotation;
            SpawnInterval = spawnInterval;
            isPickup = ispickup;
            PickupType = pickuptype;
        }
    }
    /// <summary>
    /// Per-shelf cooldown record kept in LootableAisles; OnTick matches entries to shelf props by
    /// reference, and LootedTime holds the game time of the last search.
    /// </summary>
    public class LootableAisle
    {
        public Prop Prop { get; set; }
        public int LootedTime { get; set; }
        public int LootingInterval { get; set; }
    }
    /// <summary>
    /// Serves both as a template in TemporalLootList and as a live spawn in TemporalLoots; live
    /// copies get their own Prop and SpawnedTime, while templates keep Prop null.
    /// </summary>
    public class TemporalLoot
    {
        public Prop Prop { get; set; }
        public string LootType { get; set; }
        public SpawnType SpawnType { get; set; }
        public string ModelName { get; set; }
        public int Count { get; set; }
        /// <summary>
        /// Evaluated when the object is constructed, then overwritten with the placement time once
        /// the loot is actually spawned.
        /// </summary>
        public int SpawnedTime { get; set; } = Game.GameTime;
        public bool IsFrozen { get; set; }
        /// <summary>
        /// Added to the prop position after ground snapping and the 0.5 m lift, so a negative Z
        /// sinks frozen props partly into the ground.
        /// </summary>
        public Vector3 Offset { get; set; }

        /// <summary>
        /// The defaults give a single unit of loot, an unfrozen prop and no offset, which is what
        /// the Normal and Xmas templates rely on.
        /// </summary>
        public TemporalLoot(string type, SpawnType spawnType, string modelName, int count = 1, bool isFrozen = false, Vector3 offset = default(Vector3))
        {
            LootType = type;
            SpawnType = spawnType;
            ModelName = modelName;
            Count = count;
            IsFrozen = isFrozen;
            Offset = offset;
        }
    }

    /// <summary>
    /// Recomputed on every tick; stays null unless a store shelf prop lies within 2 m and a raycast
    /// from the player reaches it before anything else.
    /// </summary>
    public Prop nearestAisle = null;
    /// <summary>
    /// Start time of the current shelf-search animation phase, compared with that clip's duration
    /// in the waiting states.
    /// </summary>
    int animTime;
    /// <summary>
    /// The shelf being searched, captured when the walk to it finishes and used by every explosion
    /// step that follows.
    /// </summary>
    Prop toExplode;
    /// <summary>
    /// Frozen copy of toExplode created at the shelf's original pose while the real shelf is moved
    /// below ground.
    /// </summary>
    Prop TempAisle;
    /// <summary>
    /// Start time of the current explosion phase, used for the two 150 ms waits.
    /// </summary>
    int explosionTime;

    /// <summary>
    /// Door model names paired with world positions, grouped under the headings below.
    /// </summary>
    List<(string, Vector3)> PropList = new List<(string, Vector3)>
    {
// Door
    // Counter door Orignal
    ("prop_com_ls_door_01", new Vector3(-356.09f, -134.7f, 40.0f)),
    ("prop_id2_11_gdoor", new Vector3(723.1f, -1088.8f, 23.2f)),
    ("prop_com_ls_door_01", new Vector3(-1145.8f, -1991.1f, 14.18f)),
    ("prop_com_ls_door_01", new Vector3(-1145.8f, -1991.1f, 14.18f)),
    // Counter door Added
    ("v_ilev_gc_door04", new Vector3(  16.12f,    -1114.6f,   29.94f)),
    ("v_ilev_gc_door03", new Vector3(18.57f, -1115.49f,   29.94f)),
    ("v_ilev_gc_door04", new Vector3(-1313.8f, -389.1f, 36.84f)),
    ("v_ilev_gc_door03", new Vector3(1314.4f, -391.6f, 36.84f)),
    ("v_ilev_gc_door04", new Vector3(  845.3694f, -1024.539f,   28.34478f)),
    ("v_ilev_gc_door03", new Vector3(842.7685f, -1024.539f,   28.34478f)),
    ("v_ilev_gc_door04", new Vector3(-662.6415f, -944.3256f,   21.97915f)),
    ("v_ilev_gc_door03", new Vector3(-665.2424f, -944.3256f,   21.97915f)),
    ("v_ilev_gc_door04", new Vector3(  810.5769f, -2148.27f,   29.76892f)),
    ("v_ilev_gc_door03", new Vector3(813.1779f, -2148.27f,   29.76892f)),
    ("", new Vector3(827.5342f, -2160.493f,   29.76884f)),
    ("", new Vector3(  6.81789f,   -1098.209f,   29.94685f)),
    ("v_ilev_gc_door04", new Vector3(243.8379f, -46.52324f,   70.09098f)),
    ("v_ilev_gc_door03", new Vector3(244.7275f, -44.07911f,   70.09098f)),
    // ClothDoor
    ("v_ilev_clothmiddoor", new Vector3(  -1201.4f,   -776.8f,   17.9f)),
    ("v_ilev_clothmiddoor", new Vector3(  127.8f,   -211.8f,   55.2f)),
    ("v_ilev_clothmiddoor", new Vector3(  617.2f,   2751.0f,   42.7f)),
    ("v_ilev_clothmiddoor", new Vector3(  -3167.7f,   1055.5f,   21.5f)),
    // GlassDoor
    ("v_ilev_ch_glassdoor", new Vector3(-715.6154f,   -157.2561f,   37.67493f)),
    ("v_ilev_ch_glassdoor", new Vector3(-716.6755f,   -155.42f,   37.67493f)),
    ("v_ilev_ch_glassdoor", new Vector3(-1456.201f,   -233.3682f,   50.05648f)),
    ("v_ilev_ch_glassdoor", new Vector3(-1454.782f,   -231.7927f,   50.05649f)),
    ("v_ilev_ch_glassdoor", new Vector3(-156.439f,   -304.4294f,   39.99308f)),
    ("v_ilev_ch_glassdoor", new Vector3(-157.1293f,   -306.4341f,   39.99308f)),
    };

    /// <summary>
    /// Blip sprites that trigger door unlocking when a blip using one of them lies within 6 m of
    /// the player.
    /// </summary>
    List<BlipSprite> blipsToCheck = new List<BlipSprite>{ BlipSprite.Clothes, BlipSprite.LosSantosCustoms, BlipSprite.AmmuNation, (BlipSprite)313, BlipSprite.Barber, (BlipSprite)75 };
    public int DoorCheckerinterval = Game.GameTime;
    /// <summary>
    /// Set when the player presses Context at a lootable shelf and cleared once GoAndTurnTo reports
    /// Finish or NotStarted; while it is set, GoAndTurnTo is called again on every tick.
    /// </summary>
    bool LootAisle = false;

    

    /// <summary>
    /// Separate generators: AisleAmountRandom picks how many items a search yields and
    /// AisleItemRandom picks each individual item.
    /// </summary>
    Random AisleAmountRandom = new Random();
    Random AisleItemRandom = new Random();

    /// <summary>
    /// Shelf-search animation phases. Each "0" state starts a clip and each "1" state waits out its
    /// duration, so the sequence runs enter, loop, exit and then back to None.
    /// </summary>
    public enum AnimState
    {
        None,
        Start0,
        Start1,
        Loop0,
        Loop1,
        Exit0,
        Exit1
    }
    /// <summary>
    /// Steps of the shelf sink, explode and restore sequence that starts when a search reaches its
    /// exit phase.
    /// </summary>
    enum ExplodeState
    {
        None,
        GoDown0,
        GoDown1,
        ExplodeDown0, 
        ExplodeDown1,
        GoUp0,
        GoUp1,
    }

    /// <summary>
    /// Weapon held before a shelf search; saved at Start0 and re-equipped when the exit clip ends.
    /// </summary>
    WeaponHash previousWeapon = (WeaponHash)DracarysModHelper.player.Weapons.Current;
    PickupType pickup = unchecked((PickupType)2406513688u);
    /// <summary>
    /// Static, so its value is shared by every instance of this script; any value other than None
    /// also blocks starting another search through the LootAble check.
    /// </summary>
    public static AnimState aisleState = AnimState.None;
    /// <summary>
    /// Animation dictionary holding the enter, loop and exit clips, also passed to
    /// GET_ANIM_DURATION to time each phase.
    /// </summary>
    string dict = "oddjobs@shop_robbery@rob_till";
    
    ExplodeState explodeState = ExplodeState.None;
    /// <summary>
    /// Item names for shelf searches, drawn uniformly with replacement, so one name can appear
    /// several times in a single search.
    /// </summary>
    List<string> AisleChance = new List<string> { "Alcohol", "Raw food", "Clean water", "Junk food", "Matches", "Water"};
    /// <summary>
    /// Shelf cooldown records, one per shelf prop seen; entries whose prop no longer exists are
    /// dropped at the end of each tick.
    /// </summary>
    public List<LootableAisle> LootableAisles = new List<LootableAisle>();
    /// <summary>
    /// Fixed prop spots. Every entry here leaves isPickup false, so all of them use the prop branch
    /// of OnTick with its 20-minute respawn, and the 5000 interval given to each is not consulted
    /// there. LootType is the name returned by JsonDatas.GetSourceName for each source type.
    /// </summary>
    public List<SpawnableLoot> LootList = new List<SpawnableLoot>
    {  
        new SpawnableLoot("prop_zombimod_metal",                JsonDatas.GetSourceName(JsonDatas.SourceType.Metal),                1,      new Vector3(-1146.4f , -2002.24f, 13.19f), new Vector3(0f, 0f, 158.1f), 5000),
        new SpawnableLoot("imp_prop_impexp_engine_part_01a",    JsonDatas.GetSourceName(JsonDatas.SourceType.VehicleParts),         1,      new Vector3(-1163.13f, -2013.68f, 12.18f), new Vector3(0f, 0f, 39.56f), 5000),
        new SpawnableLoot("prop_battery_02",                    JsonDatas.GetSourceName(JsonDatas.SourceType.Battery),              1,      new Vector3(-1141.34f, -2004.34f, 13.23f), new Vector3(0f, 0f, -149.54f), 5000),
        new SpawnableLoot("prop_bin_11a",                       JsonDatas.GetSourceName(JsonDatas.SourceType.Plastic),              2,      new Vector3(-1161.72f, -2023.57f, 12.13f), new Vector3(0f, 0f, 158.5f), 5000),
        new SpawnableLoot("prop_zombimod_metal",                JsonDatas.GetSourceName(JsonDatas.SourceType.Metal),                1,      new Vector3(738.48f,-1077.81f,22.14f), new Vector3(0f, 0f, 69.82f), 5000),
        new SpawnableLoot("imp_prop_impexp_engine_part_01a",    JsonDatas.GetSourceName(JsonDatas.SourceType.VehicleParts),         1,      new Vector3(738.16f,-1094.71f,21.16f), new Vector3(0f, 0f, 168.63f), 5000),
        new SpawnableLoot("prop_battery_02",                    JsonDatas.GetSourceName(JsonDatas.SourceType.Battery),              1,      new Vector3(735.26f,-1063.19f,21.25f), new Vector3(0f, 0f, -59.7f), 5000),
        new SpawnableLoot("prop_bin_11a",                       JsonDatas.GetSourceName(JsonDatas.SourceType.Plastic),              2,      new Vector3(728.37f,-1065.41f,27.31f), new Vector3(0f, 0f, -67.89f), 5000),
        new SpawnableLoot("imp_prop_impexp_engine_part_01a",    JsonDatas.GetSourceName(JsonDatas.SourceType.VehicleParts),         1,      new Vector3(-328.87f,-133.46f,38.25f), new Vector3(0f, 0f, 59.48f), 5000),
        new SpawnableLoot("prop_zombimod_metal",                JsonDatas.GetSourceName(JsonDatas.SourceType.Metal),                1,      new Vector3(-343.85f,-140.69f,39.025f), new Vector3(0f, 0f, -45.65f), 5000),
        new SpawnableLoot("prop_bin_11a",                       JsonDatas.GetSourceName(JsonDatas.SourceType.Plastic),              2,      new Vector3(-338.25f,-142.66f,38.01f), new Vector3(0f, 0f, 162.51f), 5000),
        new SpawnableLoot("prop_battery_02",                    JsonDatas.GetSourceName(JsonDatas.SourceType.Battery),              1,      new Vector3(-324.93f, -128.49f, 39.13f), new Vector3(0f, 0f, -3.32f), 5000),
        new SpawnableLoot("imp_prop_impexp_engine_part_01a",    JsonDatas.GetSourceName(JsonDatas.SourceType.VehicleParts),         1,      new Vector3(1195.72f,2631.21f, 36.81f), new Vector3(0f, 0f, -93.41f), 5000),
        new SpawnableLoot("prop_zombimod_metal",                JsonDatas.GetSourceName(JsonDatas.SourceType.Metal),                1,      new Vector3(1174.35f,2635.42f,37.81f), new Vector3(0f, 0f, 165.59f), 5000),
        new SpawnableLoot("prop_bin_11a",                       JsonDatas.GetSourceName(JsonDatas.SourceType.Plastic),              2,      new Vector3(1189.53f, 2643.25f, 37.4f), new Vector3(0f, 0f, -92.79f), 5000),
        new SpawnableLoot("prop_battery_02",                    JsonDatas.GetSourceName(JsonDatas.SourceType.Battery),              1,      new Vector3(1189.69f,2636.56f,38.46f), new Vector3(0f, 0f, -120f), 5000),
        new SpawnableLoot("imp_prop_impexp_engine_part_01a",    JsonDatas.GetSourceName(JsonDatas.SourceType.VehicleParts),         1,      new Vector3(106.17f,6627.83f, 30.79f), new Vector3(0f, 0f, 28.06f), 5000),
        new SpawnableLoot("prop_bin_11a",                       JsonDatas.GetSourceName(JsonDatas.SourceType.Plastic),              2,      new Vector3(100.07f,6621.43f, 31.43f), new Vector3(0f, 0f, -41.91f), 5000),
        new SpawnableLoot("prop_battery_02",                    JsonDatas.GetSourceName(JsonDatas.SourceType.Battery),              1,      new Vector3(99.71f,6617.26f,32.56f), new Vector3(0f, 0f, 150.38f), 5000),
        new SpawnableLoot("prop_zombimod_metal",                JsonDatas.GetSourceName(JsonDatas.SourceType.Metal),                1,      new Vector3(109.91f,6631.8f,31.56f), new Vector3(0f, 0f, -1.11f), 5000),
        new SpawnableLoot("prop_cs_tshirt_ball_01",             JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(73.02f,-1397.23f,28.85f), new Vector3(0f, 0f, 59.72f), 5000),
        new SpawnableLoot("p_t_shirt_pile_s",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(70.48f,-1389.93f,28.88f), new Vector3(0f, 0f, 127.54f), 5000),
        new SpawnableLoot("prop_ld_tshirt_01",                  JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(1691.04f,4828.86f,41.11f), new Vector3(0f, 0f, 46.69f), 5000),
        new SpawnableLoot("p_t_shirt_pile_s",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(1688.43f,4817.93f,41.97f), new Vector3(0f, 0f, 154.95f), 5000),
        new SpawnableLoot("prop_ld_shirt_01",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-1100.04f,2717.62f,18.15f), new Vector3(0f, 0f, -3.15f), 5000),
        new SpawnableLoot("prop_cs_tshirt_ball_01",             JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-1103.27f,2709.97f,18.72f), new Vector3(0f, 0f, -29.91f), 5000),
        new SpawnableLoot("prop_cs_shirt_01",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(1195.16f,2712.71f,39.04f), new Vector3(0f, 0f, 1.02f), 5000),
        new SpawnableLoot("prop_cs_t_shirt_pile",               JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(1202.84f,2711.85f,37.69f), new Vector3(0f, 0f, -23.2f), 5000),
        new SpawnableLoot("prop_ld_tshirt_01",                  JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(8.75f,6511.62f,31.36f), new Vector3(0f, 0f, -131.77f), 5000),
        new SpawnableLoot("prop_ld_shirt_01",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(6.15f,6522.48f,30.92f), new Vector3(0f, 0f, 12.3f), 5000),
        new SpawnableLoot("prop_cs_shirt_01",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(418.61f,-802.81f,30.68f), new Vector3(0f, 0f, 90.58f), 5000),
        new SpawnableLoot("prop_cs_tshirt_ball_01",             JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(426.31f,-806.1f,29.46f), new Vector3(0f, 0f, -98.76f), 5000),
        new SpawnableLoot("prop_cs_shirt_01",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-823.94f,-1069.62f,11.97f), new Vector3(0f, 0f, 119.84f), 5000),
        new SpawnableLoot("prop_cs_tshirt_ball_01",             JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-831.36f,-1072.62f,10.36f), new Vector3(0f, 0f, 152.4f), 5000),
        new SpawnableLoot("p_t_shirt_pile_s",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-1207.03f,-774.86f,17.2f), new Vector3(0f, 0f, 108.84f), 5000),
        new SpawnableLoot("prop_cs_tshirt_ball_01",             JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-1190.12f,-764.55f,16.81f), new Vector3(0f, 0f, -31.91f), 5000),
        new SpawnableLoot("prop_cs_t_shirt_pile",               JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(620.97f,2757.6f,41.96f), new Vector3(0f, 0f, 146.65f), 5000),
        new SpawnableLoot("p_cs_shirt_01_s",                    JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(621.38f,2770.08f,43.3f), new Vector3(0f, 0f, -84.03f), 5000),
        new SpawnableLoot("p_t_shirt_pile_s",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(129.67f,-221.1f,53.59f), new Vector3(0f, 0f, -117.5f), 5000),
        new SpawnableLoot("prop_cs_shirt_01",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(117.36f,-232.78f,54.7f), new Vector3(0f, 0f, 134.4f), 5000),
        new SpawnableLoot("prop_cs_shirt_01",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-3173.66f,1041.34f,21.01f), new Vector3(0f, 0f, 130.6f), 5000),
        new SpawnableLoot("prop_ld_tshirt_01",                  JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-3168.76f,1041.76f,20.85f), new Vector3(0f, 0f, -54.1f), 5000),
        new SpawnableLoot("prop_cs_t_shirt_pile",               JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-715.58f,-150.51f,37.38f), new Vector3(0f, 0f, -149.43f), 5000),
        new SpawnableLoot("p_cs_shirt_01_s",                    JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-708.61f,-162.83f,38.15f), new Vector3(0f, 0f, -68.48f), 5000),
        new SpawnableLoot("prop_cs_tshirt_ball_01",             JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-162.71f,-295.2f,39.15f), new Vector3(0f, 0f, 54.57f), 5000),
        new SpawnableLoot("p_t_shirt_pile_s",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-158.55f,-309.97f,39.77f), new Vector3(0f, 0f, -109.94f), 5000),
        new SpawnableLoot("p_t_shirt_pile_s",                   JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-1457.03f,-243.7f,49.25f), new Vector3(0f, 0f, 148.35f), 5000),
        new SpawnableLoot("prop_ld_tshirt_01",                  JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth),                1,      new Vector3(-1447.58f,-245.72f,48.86f), new Vector3(0f, 0f, 45.02f), 5000),
        new SpawnableLoot("prop_zombimod_bandage",              JsonDatas.GetSourceName(JsonDatas.SourceType.Bandage),              2,      new Vector3(1796.25f,3732.21f,34.15f), new Vector3(0f, 0f, -101.66f), 5000),
        new SpawnableLoot("prop_zombimod_matches",              JsonDatas.GetSourceName(JsonDatas.SourceType.Matches),              2,      new Vector3(1694.97f,3762.71f,34.23f), new Vector3(0f, 0f, -58.86f), 5000),
        new SpawnableLoot("prop_box_guncase_01a",               JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),          2,      new Vector3(1690.35f,3760.57f,34.92f), new Vector3(0f, 0f, 26.37f), 5000),
        new SpawnableLoot("prop_armour_pickup",                 JsonDatas.GetSourceName(JsonDatas.SourceType.Armor),                1,      new Vector3(1692.96f,3754.32f,34.81f), new Vector3(0f, 0f, 137.09f), 5000),
        new SpawnableLoot("prop_zombimod_bandage",              JsonDatas.GetSourceName(JsonDatas.SourceType.Bandage),              2,      new Vector3(255.41f,-49.47f,70.15f), new Vector3(0f, 0f, -148.35f), 5000),
        new SpawnableLoot("prop_zombimod_matches",              JsonDatas.GetSourceName(JsonDatas.SourceType.Matches),              2,      new Vector3(247.1f,-44.89f ,69.95f), new Vector3(0f, 0f, -46.06f), 5000),
        new SpawnableLoot("prop_box_guncase_01a",               JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),          2,      new Vector3(253.27f,-53.62f,70.15f), new Vector3(0f, 0f, -173.38f), 5000),
        new SpawnableLoot("prop_armour_pickup",                 JsonDatas.GetSourceName(JsonDatas.SourceType.Armor),                1,      new Vector3(249.95f,-52.59f,70.58f), new Vector3(0f, 0f, 159.42f), 5000),
        new SpawnableLoot("prop_armour_pickup",                 JsonDatas.GetSourceName(JsonDatas.SourceType.Armor),                1,      new Vector3(839.9f,-1025.14f,27.47f), new Vector3(0f, 0f, 114.22f), 5000),
        new SpawnableLoot("prop_zombimod_matches",              JsonDatas.GetSourceName(JsonDatas.SourceType.Matches),              2,      new Vector3(846.54f,-1032.12f,27.7f), new Vector3(0f, 0f, -7.67f), 5000),
        new SpawnableLoot("prop_zombimod_bandage",              JsonDatas.GetSourceName(JsonDatas.SourceType.Bandage),              2,      new Vector3(839.34f,-1035.84f,28.4f), new Vector3(0f, 0f, 148.21f), 5000),
        new SpawnableLoot("prop_box_guncase_02a",               JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),          2,      new Vector3(842.88f,-1029.79f,28.22f), new Vector3(0f, 0f, -95f), 5000),
        new SpawnableLoot("prop_box_guncase_01a",               JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),          2,      new Vector3(-331.66f,6086.54f,31.65f), new Vector3(0f, 0f, 45f), 5000),
        new SpawnableLoot("prop_zombimod_matches",              JsonDatas.GetSourceName(JsonDatas.SourceType.Matches),              2,      new Vector3(-328.05f,6085.67f,31.26f), new Vector3(0f, 0f, -113.72f), 5000),
        new SpawnableLoot("prop_armour_pickup",                 JsonDatas.GetSourceName(JsonDatas.SourceType.Armor),                1,      new Vector3(-327.33f,6074.94f,30.72f), new Vector3(0f, 0f, 135.03f), 5000),
        new SpawnableLoot("prop_zombimod_bandage",              JsonDatas.GetSourceName(JsonDatas.SourceType.Bandage),              2,      new Vector3(-323.95f,6078.24f,31.71f), new Vector3(0f, 0f, -14.56f), 5000),
        new SpawnableLoot("prop_armour_pickup",                 JsonDatas.GetSourceName(JsonDatas.SourceType.Armor),                1,      new Vector3(-659.84f,-943.52f,21.15f), new Vector3(0f, 0f, -150.95f), 5000),
        new SpawnableLoot("prop_zombimod_matches",              JsonDatas.GetSourceName(JsonDatas.SourceType.Matches),              2,      new Vector3(-659.16f,-933.01f,22.04f), new Vector3(0f, 0f, -85.12f), 5000),
        new SpawnableLoot("prop_zombimod_bandage",              JsonDatas.GetSourceName(JsonDatas.SourceType.Bandage),              2,      new Vector3(-664.96f,-934.16f,21.84f), new Vector3(0f, 0f, 52.6f), 5000),
        new SpawnableLoot("prop_box_guncase_01a",               JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),          2,      new Vector3(-665.4f,-942.04f, 21.84f), new Vector3(0f, 0f, 120.76f), 5000),
        new SpawnableLoot("prop_armour_pickup",                 JsonDatas.GetSourceName(JsonDatas.SourceType.Armor),                1,      new Vector3(-1302.28f,-390.44f,36.02f), new Vector3(0f, 0f, -13.94f), 5000),
        new SpawnableLoot("prop_zombimod_matches",              JsonDatas.GetSourceName(JsonDatas.SourceType.Matches),              2,      new Vector3(-1302.85f,-394.24f, 36.9f), new Vector3(0f, 0f, -129.74f), 5000),
        new SpawnableLoot("prop_zombimod_bandage",              JsonDatas.GetSourceName(JsonDatas.SourceType.Bandage),              2,      new Vector3(-1304.32f,-397.75f, 36.9f), new Vector3(0f, 0f, -162.74f), 5000),
        new SpawnableLoot("prop_box_guncase_01a",               JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),          2,      new Vector3(-1308.78f,-392.7f, 36.72f), new Vector3(0f, 0f, 160.78f), 5000),
        new SpawnableLoot("prop_box_guncase_02a",               JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),          2,      new Vector3(-1118.61f,2701.61f,18.74f), new Vector3(0f, 0f, 41.83f), 5000),
        new SpawnableLoot("prop_zombimod_bandage",              JsonDatas.GetSourceName(JsonDatas.SourceType.Bandage),              2,      new Vector3(-1114.18f,2698.52f,18.56f), new Vector3(0f, 0f, -108.86f), 5000),
        new SpawnableLoot("prop_zombimod_matches",              JsonDatas.GetSourceName(JsonDatas.SourceType.Matches),              2,      new Vector3(-1115.56f,2690.29f,17.56f), new Vector3(0f, 0f, 165.3f), 5000),
        new SpawnableLoot("prop_armour_pickup",                 JsonDatas.GetSourceName(JsonDatas.SourceType.Armor),                1,      new Vector3(-1114.94f,2700.2f,19.61f), new Vector3(0f, 0f, -48.4f), 5000),
        new SpawnableLoot("prop_armour_pickup",                 JsonDatas.GetSourceName(JsonDatas.SourceType.Armor),                1,      new Vector3(-3169.94f,1086.21f,20.16f), new Vector3(0f, 0f, -113.57f), 5000),
        new SpawnableLoot("prop_zombimod_matches",              JsonDatas.GetSourceName(JsonDatas.SourceType.Matches),              2,      new Vector3(-3174.04f,1085.64f,20.84f), new Vector3(0f, 0f, 99.67f), 5000),
        new SpawnableLoot("prop_zombimod_bandage",              JsonDatas.GetSourceName(JsonDatas.SourceType.Bandage),              2,      new Vector3(-3167.02f,1082.18f,20.84f), new Vector3(0f, 0f, -159.86f), 5000),
        new SpawnableLoot("prop_box_guncase_02a",               JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),          2,      new Vector3(-3175.23f,1087.37f,21.03f), new Vector3(0f, 0f, 61.65f), 5000),
        new SpawnableLoot("prop_armour_pickup",                 JsonDatas.GetSourceName(JsonDatas.SourceType.Armor),                1,      new Vector3(2564.63f,299.33f,108.06f), new Vector3(0f, 0f, 90.57f), 5000),
        new SpawnableLoot("prop_zombimod_matches",              JsonDatas.GetSourceName(JsonDatas.SourceType.Matches),              2,      new Vector3(2565.49f,302.84f,107.74f), new Vector3(0f, 0f, 3.66f), 5000),
        new SpawnableLoot("prop_zombimod_bandage",              JsonDatas.GetSourceName(JsonDatas.SourceType.Bandage),              2,      new Vector3(2572.23f,295.9f,107.74f), new Vector3(0f, 0f, -49.86f), 5000),
        new SpawnableLoot("prop_box_guncase_01a",               JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),          2,      new Vector3(2564.87f,293.35f,107.92f), new Vector3(0f, 0f, 90.49f), 5000),
        new SpawnableLoot("prop_armour_pickup",                 JsonDatas.GetSourceName(JsonDatas.SourceType.Armor),                1,      new Vector3(814.6f,-2152.17f,29.72f), new Vector3(0f, 0f, -90.11f), 5000),
        new SpawnableLoot("prop_zombimod_matches",              JsonDatas.GetSourceName(JsonDatas.SourceType.Matches),              2,      new Vector3(816.52f,-2155.47f,29.44f), new Vector3(0f, 0f, -2.11f), 5000),
        new SpawnableLoot("prop_zombimod_bandage",              JsonDatas.GetSourceName(JsonDatas.SourceType.Bandage),              2,      new Vector3(825.69f,-2150.53f,29.14f), new Vector3(0f, 0f, -74.69f), 5000),
        new SpawnableLoot("prop_box_guncase_01a",               JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),          2,      new Vector3(823.07f,-2159.24f,29.44f), new Vector3(0f, 0f, 168.07f), 5000),
        new SpawnableLoot("prop_armour_pickup",                 JsonDatas.GetSourceName(JsonDatas.SourceType.Armor),                1,      new Vector3(18.35f,-1098.95f,29.16f), new Vector3(0f, 0f, 69.34f), 5000),
        new SpawnableLoot("prop_box_guncase_01a",               JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),          2,      new Vector3(16.01f,-1101.35f,29.65f), new Vector3(0f, 0f, 158.81f), 5000),
        new SpawnableLoot("prop_zombimod_bandage",              JsonDatas.GetSourceName(JsonDatas.SourceType.Bandage),              2,      new Vector3(24.45f,-1108.05f,28.8f), new Vector3(0f, 0f, -80.18f), 5000),
        new SpawnableLoot("prop_zombimod_matches",              JsonDatas.GetSourceName(JsonDatas.SourceType.Matches),              2,      new Vector3(9.98f,-1106.37f,28.8f), new Vector3(0f, 0f, -67.97f), 5000),

    };
    /// <summary>
    /// Shelf model hashes as text. They are compared with p.Model.ToString(), so each entry must
    /// match that string exactly, and three of them also select the side axis in OnTick.
    /// </summary>
    public List<string> StoreProps = new List<string>
    {
        "0xFCBD0D4E",
        "0xF2DF798F",
        "0xE0495463",
        "0x265B608E",
        "0x55B2BF3C",
        "0x0B18AA09",
    };
    /// <summary>
    /// Temporary-loot pickup states; TemporalLootingSystem moves through None, Start, Loop and Exit
    /// and then back to None.
    /// </summary>
    enum TlootState
    {
        None,
        Near,
        EnterStart,
        Start,
        Loop,
        Exit,
    }
    /// <summary>
    /// Selects which subset of TemporalLootList a random template is drawn from.
    /// </summary>
    public enum SpawnType {
        Normal,  // For TemporalLootList
        Xmas,    // For XmasTemporalLootList
        Tree,    // For TreeTemporalLootList
        XmasTree // For XmasTreeTemporalLootList
    }
    /// <summary>
    /// Game time of the last temporary spawn. Starting at 0 with the 90000 ms interval passed from
    /// OnTick, the first spawn can happen once game time passes 90,000 ms.
    /// </summary>
    public int LastTemporalSpawnedTime = 0;
    /// <summary>
    /// None while no pickup animation runs; the proximity prompt for temporary loot is only offered
    /// in that state.
    /// </summary>
    TlootState tlooting = TlootState.None;
    /// <summary>
    /// Loot being picked up, set when Context is pressed and credited in the Exit state.
    /// </summary>
    TemporalLoot currentTLoot = null;
    /// <summary>
    /// Surface material hashes; when the downward probe at a spawn point hits one of these, a tree
    /// spawn becomes possible.
    /// </summary>
    List<MaterialHash> ValidMaterialsForWood = new List<MaterialHash>
    {
        unchecked((MaterialHash)2409420175u),
        (MaterialHash)1333033863,
        unchecked((MaterialHash)3008270349u),
        (MaterialHash)510490462,
    };
    public static List<Vector3> StoresLoc = new List<Vector3>
    {
        new Vector3(1736.47f , 6420.28f , 35.82f),
        new Vector3(1961.19f , 3749.73f , 33.01f),
        new Vector3(2683.38f , 3283.15f , 56.08f),
        new Vector3(1700.94f , 4928.52f , 47.71f),
        new Vector3(29.89f , -1343.76f , 36.97f),
        new Vector3(-3038.14f , 590.31f , 7.68f),
        new Vector3(-3239.54f , 1005.21f , 12.61f),
        new Vector3(545.06f , 2673.58f , 41.93f),
        new Vector3(2560.03f , 386.31f , 108.41f),
        new Vector3(377.42f , 324.43f , 103.34f),
        new Vector3(-710.94f , -915.92f , 18.99f),
        new Vector3(-52.35f , -1755.63f , 29.19f),
        new Vector3(1160.32f , -325.91f , 68.71f),
        new Vector3(-1821.51f , 788.79f , 137.97f),
    };

    /// <summary>
    /// Templates that are only ever copied, never placed. Normal and Xmas templates give one unit;
    /// Tree and XmasTree templates give three Wood, are frozen and are sunk 0.6 m or 0.55 m. Each
    /// Xmas model appears once for each of the three loot types, so the loot type of a snowman is
    /// picked at random along with its model.
    /// </summary>
    public List<TemporalLoot> TemporalLootList = new List<TemporalLoot>
    {
        // Metal Loot
        new TemporalLoot("Metal", SpawnType.Normal, "prop_zombimod_metal"),

        // Paint Loot
        new TemporalLoot("Paint", SpawnType.Normal, "m24_1_prop_m41_spraycan_01a"),

        // Wood Loot
        new TemporalLoot("Wood", SpawnType.Normal, "prop_zombimod_wood"),
        // Christmas loot
        new TemporalLoot("Metal", SpawnType.Xmas, "xm3_prop_xm3_snowman_01a"),
        new TemporalLoot("Paint", SpawnType.Xmas, "xm3_prop_xm3_snowman_01a"),
        new TemporalLoot("Wood", SpawnType.Xmas, "xm3_prop_xm3_snowman_01a"),
        new TemporalLoot("Metal", SpawnType.Xmas, "xm3_prop_xm3_snowman_01b"),
        new TemporalLoot("Paint", SpawnType.Xmas, "xm3_prop_xm3_snowman_01b"),
        new TemporalLoot("Wood", SpawnType.Xmas, "xm3_prop_xm3_snowman_01b"),
        new TemporalLoot("Metal", SpawnType.Xmas, "xm3_prop_xm3_snowman_01c"),
        new TemporalLoot("Paint", SpawnType.Xmas, "xm3_prop_xm3_snowman_01c"),
        new TemporalLoot("Wood", SpawnType.Xmas, "xm3_prop_xm3_snowman_01c"),

        // Tree
        new TemporalLoot("Wood", SpawnType.Tree, "prop_tree_mquite_01", 3, true, new Vector3(0,0,-0.6f)),
        new TemporalLoot("Wood", SpawnType.Tree, "prop_tree_birch_03b", 3, true, new Vector3(0,0,-0.6f)),
        new TemporalLoot("Wood", SpawnType.Tree, "prop_tree_birch_05", 3, true, new Vector3(0,0,-0.6f)),
        new TemporalLoot("Wood", SpawnType.Tree, "h4_prop_tree_umbrella_sml_01", 3, true, new Vector3(0,0,-0.6f)),
        new TemporalLoot("Wood", SpawnType.Tree, "h4_prop_tree_frangipani_lrg_01", 3, true, new Vector3(0,0,-0.6f)),

        //Xmas Trees
        new TemporalLoot("Wood", SpawnType.XmasTree, "xs3_prop_int_xmas_tree_01", 3, true, new Vector3(0,0,-0.55f)),
    };
    /// <summary>
    /// Live temporary loot. Static, so it is shared across instances; the spawn step stops adding
    /// once it holds 6 entries.
    /// </summary>
    public static List<TemporalLoot> TemporalLoots = new List<TemporalLoot>();

    /// <summary>
    /// Filters the templates by type and picks one uniformly with the shared helper generator; for
    /// example the three Normal templates give Next(3), an index from 0 to 2. Returns null only for
    /// a type with no templates, and every SpawnType value has at least one in TemporalLootList.
    /// </summary>
    TemporalLoot GetRandomLootByType(SpawnType type)
    {
        List<TemporalLoot> filteredList = TemporalLootList.Where(l => l.SpawnType == type).ToList();
        if (filteredList.Count == 0) return null;
        return filteredList[DracarysModHelper.rand.Next(filteredList.Count)];
    }
    /// <summary>
    /// Copies every template field except Prop and SpawnedTime into target, creating target when it
    /// is null. Starting each spawn with a null target means later edits to t, such as the Xmas
    /// freeze and offset, never change the shared templates. A null source throws, which the
    /// caller's catch block absorbs.
    /// </summary>
    public static TemporalLoot CopyFrom(TemporalLoot source, TemporalLoot target) {
        if (target == null) target = new TemporalLoot(source.LootType, source.SpawnType, source.ModelName, 1, false, Vector3.Zero);
        target.LootType = source.LootType;
        target.SpawnType = source.SpawnType;
        target.ModelName = source.ModelName;
        target.Count = source.Count;
        target.IsFrozen = source.IsFrozen;
        target.Offset = source.Offset;
        return target;
    }

    /// <summary>
    /// Runs once per tick from OnTick in three stages: possibly spawn one new loot prop, then
    /// prune, despawn and prompt for existing ones, then advance the pickup state machine. Any
    /// exception is written to the debug output and the rest of this method is skipped for that
    /// tick.
    /// </summary>
    void TemporalLootingSystem(int SpawnInterval,float minDistance,float maxDistance)
    {
        try{
            // Spawning needs both the interval and a free slot; for example with the last spawn at
            // 100,000 ms and the 90,000 ms interval, the next try happens once game time exceeds
            // 190,000 ms and fewer than 6 loots are live.
            if (Game.GameTime - LastTemporalSpawnedTime > SpawnInterval && TemporalLoots.Count < 6) 
            {
                // Starts from a Normal template; the surface and season checks below may overwrite
                // this copy in place.
                TemporalLoot t = null;
                t = CopyFrom(GetRandomLootByType(SpawnType.Normal),t);
                // A zero vector is treated as no position found, and returning before the timer
                // update lets the next tick try again.
                Vector3 loc = GetRandomSpawnPositionAroundPed(DracarysModHelper.player, minDistance, maxDistance);
                if (loc == Vector3.Zero) return;
                // Synchronous probe from the spawn point 5 m straight down against the map only,
                // used solely to read the material of the surface below.
                ShapeTestHandle handle = ShapeTest.StartExpensiveSyncTestLOSProbe(loc, loc - new Vector3(0f, 0f, 5f), IntersectFlags.Map, null, ShapeTestOptions.IgnoreGlass | ShapeTestOptions.IgnoreSeeThrough | ShapeTestOptions.IgnoreNoCollision);
                bool AttachToSurface = false;
                // Next(0, 101) yields 0 to 100, and 71 of those 101 values pass the <= 70 test,
                // about a 70.3% chance of a tree spawn on a matching surface.
                if (ValidMaterialsForWood.Contains(handle.GetResultIncludingMaterial().Item3))
                {
                    if (DracarysModHelper.rand.Next(0, 101) <= 70) AttachToSurface = true;
                }
                if (AttachToSurface)
                {
                    // Any season value other than the two listed leaves the Normal copy in t.
                    switch (DracarysModHelper.CurrentSeason)
                    {
                        case DracarysModHelper.SeasonType.Normal:
                            t = CopyFrom(GetRandomLootByType(SpawnType.Tree), t);
                            break;
                        case DracarysModHelper.SeasonType.Xmas:
                            t = CopyFrom(GetRandomLootByType(SpawnType.XmasTree), t);
                            break;
                    }
                    
                }
                else if(DracarysModHelper.CurrentSeason == DracarysModHelper.SeasonType.Xmas)
                {
                    // Off a matching surface during Xmas the loot becomes a snowman, frozen and
                    // lowered 0.55 m like the Xmas tree.
                    t = CopyFrom(GetRandomLootByType(SpawnType.Xmas), t);
                    t = CopyFrom(GetRandomLootByType(SpawnType.Xmas), t);
                    t.IsFrozen = true;
                    t.Offset = new Vector3(0, 0, -0.55f);
                }
                
                // The dynamic flag is the negation of AttachToSurface, so tree props are created
                // non-dynamic while every other loot prop is dynamic.
                t.Prop = World.CreateProp(t.ModelName, loc, !AttachToSurface, true);

                // A failed creation returns before the timer update, so another attempt is made on
                // the next tick.
                if (t.Prop == null || !t.Prop.Exists())
                {
                    TemporalLoots.Remove(t);
                    return;
                }
                
                // Paint cans get a random tint index from 0 to 4.
                if (t.LootType == "Paint")
                {
                    int selected = DracarysModHelper.rand.Next(0, 5);
                    Function.Call(Hash.SET_OBJECT_TINT_INDEX, t.Prop, selected);
                }
                // The prop is snapped to ground height; if no ground is found the prop is deleted
                // and not registered, so the spawn timer does not reset.
                t.Prop.Position = DracarysModHelper.GetGroundOfPosition(t.Prop.Position);
                if (t.Prop.Position == Vector3.Zero)
                {
                    t.Prop.Delete();
                    return;
                }
                // Final height is ground plus 0.5 m plus Offset: Normal loot ends 0.5 m above the
                // ground result, a tree 0.1 m below it (0.5 - 0.6) and a snowman or Xmas tree 0.05
                // m below it.
                t.Prop.Position = t.Prop.Position + new Vector3(0f, 0f, 0.5f);
                t.Prop.Position = t.Prop.Position + t.Offset;
                // Next(-180, 180) gives a whole-degree heading from -180 to 179 while pitch and
                // roll are kept.
                t.Prop.Rotation = new Vector3(t.Prop.Rotation.X, t.Prop.Rotation.Y, DracarysModHelper.rand.Next(-180, 180));
                // Trees and snowmen stay fixed in place; other loot is left free, and the physics
                // activation lets it settle onto the surface.
                t.Prop.IsPositionFrozen = t.IsFrozen;
                t.Prop.ActivatePhysics();

                // Placement time, replacing the value set when the copy was constructed.
                t.SpawnedTime = Game.GameTime;
                // A blip is added only if the prop has none, using fixed sprite, scale, name and
                // colour values.
                if (t.Prop.AttachedBlip == null)
                {
                    var blip = t.Prop.AddBlip();
                    blip.Sprite = (BlipSprite)306;
                    blip.Scale = 0.7f;
                    blip.Name = "Loot";
                    blip.Color = (BlipColor)66;
                }
                // Registering and resetting the timer happen only after every step above
                // succeeded, so failed attempts never delay the next one.
                TemporalLoots.Add(t);
                LastTemporalSpawnedTime = Game.GameTime;
            }

            // Iterates over a copy because entries are removed inside the loop.
            foreach (var t in TemporalLoots.ToList())
            {
                if (t.Prop == null  || !t.Prop.Exists()) 
                {
                    TemporalLoots.Remove(t);
                    continue;
                }
                // The prompt appears only within 2 m, on foot and while no pickup runs; pressing
                // Context selects this loot and breaks out, so the remaining entries are not
                // checked on this tick.
                if (player.Position.DistanceTo(t.Prop.Position) < 2f && player.IsOnFoot && tlooting == TlootState.None)
                {
                    HelpTextThisFrame(t.Prop.Position, "Press  ~INPUT_CONTEXT~to loot");
                    if (Game.IsControlJustPressed(Control.Context)) {
                        tlooting = TlootState.Start;
                        currentTLoot = t;
                        break;
                    }
                }
                if (t.Prop == null)
                {
                    TemporalLoots.Remove(t);
                    continue;
                }
                // Loot more than 120 m from the player is deleted and unregistered, which frees a
                // slot under the cap of 6.
                if (t.Prop.Position.DistanceTo(player.Position) > 120)
                {
                    t.Prop.Delete();
                    TemporalLoots.Remove(t);
                }
            }
            switch (tlooting)
            {
                // Clears the player's tasks and plays an 800 ms upper-body pick-up clip that still
                // lets the player rotate.
                case TlootState.Start:
                    DracarysModHelper.player.Task.ClearAll();
                    DracarysModHelper.player.Task.PlayAnimation("pickup_object", "pickup_low", 2f, -2f, 800, AnimationFlags.UpperBodyOnly | AnimationFlags.AllowRotation, 0f);
                    tlooting = TlootState.Loop;
                    break;
                // Waits until the pick-up clip is no longer playing on the player before crediting
                // the loot.
                case TlootState.Loop:
                    if (!player.IsPlayingAnimation(new CrClipAsset("pickup_object", "pickup_low"), (EntityAnimationType)3)) tlooting = TlootState.Exit;
                    break;
                case TlootState.Exit:
                    // Credits Count units of LootType and reports them, then removes the entry and
                    // deletes its prop so the same loot is not offered again.
                    JsonDatas.AddRemoveLoot(currentTLoot.LootType, currentTLoot.Count, true);
                    DracarysModHelper.Notify(currentTLoot.LootType + " : " + currentTLoot.Count.ToString());
                    TemporalLoots.Remove(currentTLoot);
                    currentTLoot.Prop.Delete();
                    tlooting = TlootState.None;
                    break;

            }
            
        
        } 
        catch (Exception ex)
        {
            // The message goes to the debug output only; the player sees nothing, and the system
            // runs again on the next tick.
            Debug.WriteLine("Error in TemporalLootingSystem: " + ex.Message);
        }
    }


    /// <summary>
    /// Per-tick entry point. With zombies enabled it runs, in order, temporary loot, door unlocking
    /// near selected blips, fixed loot spots, the nearest-shelf search, the walk to a shelf, the
    /// search animation, the shelf explosion, and pruning of shelf records whose prop is gone.
    /// </summary>
    void OnTick(object sender, EventArgs e)
    { 
        // Temporary loot is spawned at most every 90,000 ms (90 s), at a distance between 50 and
        // 90 given to the spawn-position helper.
        if (Zombies.IsZombiesEnabled)
        {

            //Environment Temporal Loots
            TemporalLootingSystem(90000, 50, 90);

            // Door blip Check 
            foreach (var b in World.GetNearbyBlips(player.Position,6f))
            {
                if (b != null)
                {
                    // For each matching blip, every prop within 6 m of the player is used as a
                    // door model: the closest door of that model at the player's position is set
                    // with locked passed as false.
                    if (blipsToCheck.Contains(b.Sprite))
                    {
                        foreach (var o in World.GetNearbyProps(player.Position,6f))
                        {
                            var playerPos = player.Position;
                            Function.Call(Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE, o.Model, playerPos.X, playerPos.Y, playerPos.Z, false, -1, false);
                        }
                            
                    }
                }
            }
            //Lootable Aisle Main
            foreach (var l in LootList)
            {
                // Prop spots: a prop is created when the player is within 100 m, more than 20
                // minutes (1,200,000 ms) have passed since the last loot and no prop is held; a
                // spot looted at 500,000 can return after game time 1,700,000.
                if (!l.isPickup) 
                {
                    if (player.Position.DistanceTo(l.SpawnPosition) < 100f && (Game.GameTime - l.SpawnedGameTime) > 20*60000 && l.LootObj == null)
                    {
                        // Props of the same model within 0.05 m of the spot are deleted first, so
                        // a new prop does not stack on a leftover one.
                        foreach (var nearbyProp in World.GetNearbyProps(l.SpawnPosition, 0.05f))
                        {
                            if (nearbyProp.Model == new Model(l.PropName)) nearbyProp.Delete();
                        }
                        // Created non-dynamic and without ground placement, at the exact stored
                        // position and rotation.
                        l.LootObj = World.CreateProp(l.PropName,l.SpawnPosition,l.SpawnRotation,false,false);
                    }
                    if (l.LootObj != null)
                    {
                        // Frozen and moved back to SpawnPosition on every tick, which keeps the
                        // prop pinned even if something pushes it.
                        l.LootObj.IsPositionFrozen = true;
                        // A prop that no longer exists is forgotten; once the 20-minute check
                        // passes again, a new one is created.
                        if (!l.LootObj.Exists()) {
                            l.LootObj = null;
                            break;
                        }
                        l.LootObj.Position = l.SpawnPosition;
                        // Looting deletes the prop and restarts the 20-minute timer; the deleted
                        // prop stays in LootObj until the next tick finds it gone and clears it.
                        bool isPlayerNearby = player.Position.DistanceTo(l.LootObj.Position) < 2f;
                        if (isPlayerNearby)
                        {
                            DracarysModHelper.HelpTextThisFrame(l.LootObj.Position, "Press  ~INPUT_CONTEXT~to loot");
                            if (Game.IsControlJustPressed(Control.Context)) {
                                l.LootObj.Delete();
                                l.SpawnedGameTime = Game.GameTime;
                                JsonDatas.AddRemoveLoot(l.LootType,l.LootCount,true);
                                DracarysModHelper.Notify(l.LootType + " : " + l.LootCount.ToString());
                            }
                            // While the player stands within 2 m of a spot, the remaining spots
                            // are not processed on this tick, so only one prompt is offered at a
                            // time.
                            break;
                        }
                    }
                }
                else
                {
                    // Pickup spots respawn after SpawnInterval ms once the player is within 100 m
                    // and the previous pickup is gone; leftover pickup objects within 0.5 m are
                    // deleted first.
                    if (player.Position.DistanceTo(l.SpawnPosition) < 100f && (Game.GameTime - l.SpawnedGameTime) > l.SpawnInterval && (l.PickupObj == null || !l.PickupObj.Exists())) 
                    {
                        foreach (var pickupObject in World.GetNearbyPickupObjects(l.SpawnPosition, 0.5f))
                        {
                            pickupObject.Delete();
                        }
                        // Created with a value of 15 and PropName as the custom model, and the
                        // timer restarts at creation time.
                        l.PickupObj = World.CreatePickup(l.PickupType,l.SpawnPosition,l.SpawnRotation,default(PickupPlacementFlags),15,EulerRotationOrder.XYZ,l.PropName);
                        l.SpawnedGameTime = Game.GameTime;
                    }
                    if (l.PickupObj != null) 
                    {
                        // A pickup is removed when the player moves beyond 100 m or collects it,
                        // and the timer restarts so the next one waits a full SpawnInterval.
                        if (player.Position.DistanceTo(l.SpawnPosition) > 100f || l.PickupObj.IsCollected)
                        {l.PickupObj.Delete(); l.PickupObj = null; l.SpawnedGameTime = Game.GameTime;}
                    }
                }
            }

            //Find Loot Aisle
            nearestAisle = null;
            // The closest qualifying shelf wins, measured in 2D from the player to the ray's hit
            // point.
            float min_dist = float.MaxValue;
            foreach (var p in World.GetNearbyProps(player.Position,2f))
            {
                // Only props within 2 m whose model text appears in StoreProps qualify.
                if (StoreProps.Contains(p.Model.ToString()))
                {
                    // The ray starts 0.6 m above the player's position and aims at the prop
                    // centre, excluding the player; if any other entity is hit first, that shelf
                    // is skipped.
                    var hit = World.Raycast(player.Position + new Vector3(0,0,0.6f),p.Position, (IntersectFlags)511,player);
                    if (hit.DidHit && hit.HitEntity == p)
                    {
                        if (min_dist > player.Position.DistanceTo2D(hit.HitPosition)) {
                            min_dist = player.Position.DistanceTo2D(hit.HitPosition);
                            nearestAisle = p;
                        }
                    }
                }
            }
            //Find Sides of Aisle
            if (nearestAisle != null)
            {
                // Shelves are registered on first approach with LootedTime -1,200,000, so they are
                // lootable immediately.
                var match = LootableAisles.Any(aisle => aisle.Prop == nearestAisle);
                if (!match)
                {
                    
                    LootableAisle newAisle = new LootableAisle
                    {
                        Prop = nearestAisle,
                        LootedTime = -20*60000,
                    };
                    LootableAisles.Add(newAisle);
                }
                // Lootable when more than 1,200,000 ms (20 minutes) have passed since the last
                // search and no search animation runs; a shelf searched at 300,000 becomes
                // lootable again after 1,500,000.
                bool LootAble = Game.GameTime - LootableAisles.FirstOrDefault(aisle => aisle.Prop == nearestAisle).LootedTime > (20*60000) && aisleState == AnimState.None;
                if (LootAble) 
                {
                    //Find Right Side
                    Vector3 rVec = new Vector3(0,0,0);
                    // Chooses the horizontal axis across the shelf face for each model; models not
                    // listed fall back to RightVector.
                    switch (nearestAisle.Model.ToString())
                    {
                        case "0xFCBD0D4E":
                            rVec = nearestAisle.RightVector;
                            break;
                        case "0xF2DF798F":
                            rVec = nearestAisle.RightVector;
                            break;
                        case "0xE0495463":
                            rVec = -nearestAisle.ForwardVector;
                            break;
                        default:
                            rVec = nearestAisle.RightVector;
                            break;    
                    }
                    // Compares 2D distances from the player to points 0.5 m either side of the
                    // shelf centre and flips the axis when the opposite side is nearer. For
                    // example, 0.4 m to the right point and 0.9 m to the left keeps the right
                    // axis, so pos1 is the standing spot 0.5 m out on the player's side.
                    float RCdist = player.Position.DistanceTo2D(nearestAisle.Position + rVec * 0.5f);
                    float LCdist = player.Position.DistanceTo2D(nearestAisle.Position + -rVec * 0.5f);
                    if (RCdist > LCdist) rVec = -rVec;
                    Vector3 pos1 = nearestAisle.Position + rVec * 0.5f;
                    
                    
                    //Make It Lootable
                    if(!LootAisle)
                    {
                        // The prompt shows only while no walk has been requested yet.
                        HelpTextThisFrame(nearestAisle.Position, "Press  ~INPUT_CONTEXT~to loot aisle");
                        if (Game.IsControlJustPressed(Control.Context)) {LootAisle = true;}
                    }

                    if (LootAisle) 
                    {
                        // Walks the player to pos1 and turns them to face the shelf centre; the
                        // helper's progress is read back through goingstep on the next line.
                        GoAndTurnTo(DracarysModHelper.player , pos1 , nearestAisle.Position,0.2f,20);
                        // GoAndTurnTo is called every frame while LootAisle is set. When it ends
                        // in Finish the animation starts and the shelf's timer resets. When it ends
                        // in NotStarted the request is dropped without looting.
                        if (goingstep == GotoSteps.NotStarted || goingstep == GotoSteps.Finish) 
                        {
                            // Position freezing is cleared on either ending before the request is
                            // discarded.
                            player.IsPositionFrozen = false;
                            if (goingstep == GotoSteps.Finish) 
                            {
                                aisleState = AnimState.Start0;
                                // The searched shelf is kept for the explosion state machine,
                                // as the nearest one may be another, or none, when the search ends.
                                toExplode = nearestAisle;
                                // Stamps the search time on this shelf's record, locking it out
                                // for the next 20 minutes.
                                LootableAisles.FirstOrDefault(aisle => aisle.Prop == nearestAisle).LootedTime = Game.GameTime;
                            }
                            // Resetting goingstep lets the next request start a new walk instead
                            // of reading the old outcome.
                            goingstep = GotoSteps.NotStarted;
                            LootAisle = false;
                        }
                    }
                }

            }

            //Aisle Main
            switch (aisleState)
            {
                // Saves the held weapon and switches to unarmed before the enter clip, which holds
                // its last frame until the loop clip starts.
                case AnimState.Start0:
                    previousWeapon = (WeaponHash)DracarysModHelper.player.Weapons.Current;
                    DracarysModHelper.SetCurrentWeapon(DracarysModHelper.player,WeaponHash.Unarmed);
                    DracarysModHelper.player.Task.PlayAnimation(dict, "enter",4f,-1,AnimationFlags.StayInEndFrame);
                    animTime = Game.GameTime;
                    aisleState = AnimState.Start1;
                    break;
                case AnimState.Start1:
                    // GET_ANIM_DURATION returns seconds, so it is scaled to milliseconds to
                    // compare with game time; a 1.5 s clip waits until 1500 ms have elapsed.
                    if (Game.GameTime - animTime >= Function.Call<float>(Hash.GET_ANIM_DURATION,dict,"enter") * 1000f) { aisleState = AnimState.Loop0; }
                    break;
                case AnimState.Loop0:
                    // The loop clip plays once and is timed the same way before moving on to the
                    // exit phase.
                    DracarysModHelper.player.Task.PlayAnimation(dict, "loop",4f,-1,AnimationFlags.StayInEndFrame);
                    animTime = Game.GameTime;
                    aisleState = AnimState.Loop1;
                    break;
                case AnimState.Loop1:
                    if (Game.GameTime - animTime >= Function.Call<float>(Hash.GET_ANIM_DURATION,dict,"loop") * 1000f) { aisleState = AnimState.Exit0; }
                    break;
                case AnimState.Exit0:
                    // The exit clip starts, and the loot is rolled and credited on this same tick.
                    DracarysModHelper.player.Task.PlayAnimation(dict, "exit",4f,-1);
                    animTime = Game.GameTime;
                    Dictionary<string,int> matches = new Dictionary<string,int>();
                    string loots = "";
                    // Next's upper bound is exclusive, so with 6 names a search draws 1 to 5
                    // items.
                    int amount = AisleAmountRandom.Next(1,AisleChance.Count);
                    for (int i = 0; i < amount; i++)
                    {
                        // Each draw credits one unit at once and counts it in matches; draws of
                        // Water, Alcohol and Water give Water : 2 and Alcohol : 1 in the
                        // notification.
                        int randomIndex = AisleItemRandom.Next(0, AisleChance.Count);  
                        string randomElement = AisleChance[randomIndex];
                        if (matches.ContainsKey(randomElement)) matches[randomElement]++;
                        else matches[randomElement] = 1;
                        JsonDatas.AddRemoveLoot(randomElement,1,true);
                    }
                    // Builds one "name : count" line per distinct item for a single combined
                    // notification.
                    foreach (var match in matches){
                        loots += string.Format("{0} : {1}\n", match.Key, match.Value);
                    }
                    DracarysModHelper.Notify(loots);
                    // The shelf searched (kept in toExplode when the search started) is handed to
                    // the explosion state machine, which runs alongside the exit animation.
                    
                    explodeState = ExplodeState.GoDown0;
                    // Exit1 waits for the exit clip's duration before restoring the saved weapon
                    // and ending the search.
                    aisleState = AnimState.Exit1;
                    break;
                case AnimState.Exit1:
                    if (Game.GameTime - animTime >= Function.Call<float>(Hash.GET_ANIM_DURATION,dict,"exit") * 1000f)
                    {
                        DracarysModHelper.SetCurrentWeapon(DracarysModHelper.player,previousWeapon);
                        aisleState = AnimState.None;
                    }
                    break;
            }

            // Runs alongside the exit animation. A frozen copy is shown at the shelf's spot while
            // the real shelf is sunk 30 m, and a rocket explosion is made at its sunk position
            // after 150 ms. After another 150 ms the copy is deleted and the shelf is raised back.
            switch(explodeState)
            {
                case ExplodeState.GoDown0:
                    // Deletes any copy left from an earlier run before making a new one from the
                    // searched shelf's model, position and rotation.
                    if (TempAisle != null) TempAisle.Delete();
                    TempAisle = World.CreateProp(toExplode.Model, toExplode.Position, toExplode.Rotation, false, false);
                    TempAisle.IsPositionFrozen = true;
                    TempAisle.Position = toExplode.Position;
                    // The shelf is made persistent while it is moved away and returned to
                    // non-persistent once it is back.
                    toExplode.IsPersistent = true;
                    toExplode.Position = toExplode.Position - new Vector3(0,0,30.0f);
                    explosionTime = Game.GameTime;
                    explodeState = ExplodeState.GoDown1;
                    break;
                case ExplodeState.GoDown1:
                    if (Game.GameTime - explosionTime > 150) { explodeState = ExplodeState.ExplodeDown0;}
                    break;
                case ExplodeState.ExplodeDown0:
                    // Explosion of type Rocket with radius 8, zero camera shake and no owner,
                    // placed 30 m below the shelf's original position.
                    World.AddExplosion(toExplode.Position,ExplosionType.Rocket,8f,0,null,false,true);
                    explosionTime = Game.GameTime;
                    explodeState = ExplodeState.ExplodeDown1;
                    break;
                case ExplodeState.ExplodeDown1:
                    // After 150 ms the copy is deleted, and the restore step runs on the next
                    // tick.
                    if (Game.GameTime - explosionTime > 150) { explodeState = ExplodeState.GoUp0;
                        if (TempAisle != null) TempAisle.Delete();}
                    break;
                case ExplodeState.GoUp0:
                    // Moves the shelf back up by the same 30 m it was lowered, returning it to its
                    // original height.
                    toExplode.Position = toExplode.Position + new Vector3(0,0,30.0f);
                    toExplode.IsPersistent = false;
                    if (TempAisle != null) TempAisle.Delete();
                    explosionTime = Game.GameTime;
                    explodeState = ExplodeState.None;
                    break;


            }


            //LootAbleAisle Checker for not existing
            if (LootableAisles.Count > 0)
            {
                // Entries whose prop is null or no longer exists (streamed out) are dropped; the
                // loop runs over a copy so removing from the list is allowed.
                foreach (LootableAisle l in LootableAisles.ToList())
                {
                    if (l.Prop == null || !l.Prop.Exists())
                    {
                        LootableAisles.Remove(l);
                    }
                }
            }
        }        
    }
    /// <summary>
    /// Before subscribing, deletes every world prop using any template model from TemporalLootList;
    /// models listed several times are searched once per listing.
    /// </summary>
    public Environment()
    {
        foreach (var l in TemporalLootList) 
        {
            foreach (var p in World.GetAllProps(l.ModelName))
            {
                p.Delete();
            }
        }
        // From here on, OnTick does all of the script's work.
        Tick += OnTick;
    }
}
