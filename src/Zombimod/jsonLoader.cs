/*
 * Plain data classes that Newtonsoft.Json reads and writes: placed crafts, craft items with a
 * parent prop and child props, player save state with outfits and a backpack, and tattoo overlay
 * lists. Most classes use opt-in serialization, so only members marked JsonProperty reach the
 * JSON. Runtime-only values, such as prop handles and the backpack's MaxLevel, are never saved.
 * The tattoo classes turn an OVERLAY entry into a list, whether it holds one object or an array.
 */
using static DracarysModHelper;
using GTA.NaturalMotion;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zombimod
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PlacedCraftData
    {
        [JsonProperty] public string Name { get; set; } = string.Empty;
        [JsonProperty] public CraftType Type { get; set; } = CraftType.None;
        [JsonProperty] public BackpackItemData Data { get; set; } = new BackpackItemData();
        [JsonProperty] public GTA.Math.Vector3 Position { get; set; } = GTA.Math.Vector3.Zero;
        [JsonProperty] public GTA.Math.Vector3 Rotation { get; set; } = GTA.Math.Vector3.Zero;

        /// <summary>
        /// Stays null unless a caller assigns it or the JSON supplies a Storage value. A null value
        /// is still written out as null.
        /// </summary>
        [JsonProperty] public Dictionary<string, int> Storage { get; set; } = null;

        public PlacedCraftData()
        {
            if (Type == CraftType.Storage) Storage = new Dictionary<string, int>();
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ParentCraft
    {
        [JsonProperty] public string PropName { get; set; } = string.Empty;
        [JsonProperty] public bool Forward { get; set; } = false;
        [JsonProperty] public bool Frozen { get; set; } = false;
        [JsonProperty] public bool Collision { get; set; } = false;

        /// <summary>
        /// The live game prop is left out of the JSON, so after loading it is null until the game
        /// code assigns it.
        /// </summary>
        [JsonIgnore] public GTA.Prop Prop { get; set; } = null;

        /// <summary>
        /// True only when every saved field still has its default. ShouldSerializeParent relies on
        /// this to leave an unused parent out of the JSON.
        /// </summary>
        public bool IsEmpty() => string.IsNullOrEmpty(PropName) && !Forward && !Frozen && !Collision;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ChildrenCraft
    {
        [JsonProperty] public string PropName { get; set; } = string.Empty;
        [JsonProperty] public bool Forward { get; set; } = false;
        [JsonProperty] public bool KeepAttach { get; set; } = false;
        [JsonProperty] public bool Frozen { get; set; } = false;
        [JsonProperty] public bool Collision { get; set; } = false;
        [JsonProperty] public GTA.Math.Vector3 Position { get; set; } = GTA.Math.Vector3.Zero;
        [JsonProperty] public GTA.Math.Vector3 Rotation { get; set; } = GTA.Math.Vector3.Zero;

        /// <summary>
        /// Runtime handle for the spawned child prop. It is never serialized.
        /// </summary>
        [JsonIgnore] public GTA.Prop Prop { get; set; } = null;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class JsonVector
    {
        [JsonProperty] public float X { get; set; } = 0.0f;
        [JsonProperty] public float Y { get; set; } = 0.0f;
        [JsonProperty] public float Z { get; set; } = 0.0f;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class PlayerDatas
    {
        [JsonObject(MemberSerialization.OptIn)]
        public class PlayerPos
        {
            [JsonProperty("X")] public float X { get; set; } = 0.0f;
            [JsonProperty("Y")] public float Y { get; set; } = 0.0f;
            [JsonProperty("Z")] public float Z { get; set; } = 0.0f;
        }

        [JsonProperty("Position")] public PlayerPos Position { get; set; } = new PlayerPos();
        [JsonProperty("Heading")] public float Heading { get; set; } = 200.5f;
        [JsonProperty("Active outfit")] public string CurrentOutfitName { get; set; } = string.Empty;
        [JsonProperty("Current Vehicle")] public string CurrentVehicle { get; set; } = string.Empty;

        /// <summary>
        /// Health and Armor are read from the current player when each instance is built. During
        /// loading, saved values in the JSON then overwrite them.
        /// </summary>
        [JsonProperty] public int Health { get; set; } = DracarysModHelper.player.Health;
        [JsonProperty] public int Armor { get; set; } = DracarysModHelper.player.Armor;
        [JsonProperty] public int Stamina { get; set; } = 100;
        [JsonProperty] public int Thirst { get; set; } = 100;
        [JsonProperty] public int Hunger { get; set; } = 100;

        [JsonProperty("Outfits")] public Dictionary<string, Outfit> Outfits { get; set; } = new Dictionary<string, Outfit>();
        [JsonProperty] public Backpack Backpack { get; set; } = new Backpack();
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Backpack
    {
        [JsonProperty] public int Level { get; set; } = 0;
        /// <summary>
        /// Getter-only and lacking JsonProperty, so it is never saved or loaded. It is always 2.
        /// </summary>
        public int MaxLevel { get; } = 2;
        [JsonProperty] public Dictionary<string, BackpackItemData> Items { get; set; } = new Dictionary<string, BackpackItemData>();
        [JsonProperty] public GTA.Math.Vector3 Position { get; set; } = GTA.Math.Vector3.Zero;
        [JsonProperty] public GTA.Math.Vector3 Rotation { get; set; } = GTA.Math.Vector3.Zero;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class BackpackItemData
    {
        [JsonProperty] public int Count { get; set; } = 0;
        [JsonProperty] public int SourceType { get; set; } = 0;
        [JsonProperty] public bool Rbd { get; set; } = true;
        [JsonProperty] public string Description { get; set; } = "";

        private Dictionary<string, int> _recipe = new Dictionary<string, int>();
        [JsonProperty]
        public Dictionary<string, int> Recipe
        {
            get => _recipe;
            // A null assignment, from code or from a JSON null, becomes an empty dictionary, so
            // Recipe never returns null.
            set => _recipe = value ?? new Dictionary<string, int>();
        }

        private ParentCraft _parent = new ParentCraft();
        [JsonProperty]
        public ParentCraft Parent
        {
            get => _parent;
            // As with Recipe, null is replaced by an empty ParentCraft, so callers can read
            // Parent.PropName without a null check.
            set => _parent = value ?? new ParentCraft();
        }

        private List<ChildrenCraft> _children = new List<ChildrenCraft>();
        [JsonProperty]
        public List<ChildrenCraft> Children
        {
            get => _children;
            set => _children = value ?? new List<ChildrenCraft>();
        }

        /// <summary>
        /// Newtonsoft calls ShouldSerialize methods by name. An empty recipe, an all-default parent
        /// or an empty child list is left out, and on loading the field initializers above restore
        /// the empty defaults.
        /// </summary>
        public bool ShouldSerializeRecipe() => Recipe != null && Recipe.Count > 0;
        public bool ShouldSerializeParent() => Parent != null && !Parent.IsEmpty();
        public bool ShouldSerializeChildren() => Children != null && Children.Count > 0;
    }

    /// <summary>
    /// The tattoo classes do not opt in, so their public properties serialize by default. The JSON
    /// key names, such as "-hash", come from the attributes.
    /// </summary>
    internal class TattooRoot
    {
        [JsonProperty("PedDecalOverlays")] public PedDecalOverlays PedDecalOverlays { get; set; }
    }

    internal class PedDecalOverlays
    {
        [JsonProperty("Ped")] public List<TattooPed> Ped { get; set; }
    }

    internal class TattooPed
    {
        [JsonProperty("-hash")] public string Hash { get; set; }
        [JsonProperty("-name")] public string Name { get; set; }
        [JsonProperty("TYPE_TATTOO")] public Dictionary<string, Zone> TypeTattoo { get; set; }
        [JsonProperty("USERTYPE_HAIR")] public Dictionary<string, Zone> HairDecal { get; set; }
    }

    internal class Zone
    {
        /// <summary>
        /// Declared as object so Newtonsoft stores the raw token, either a JObject or a JArray. The
        /// JsonProperty attribute lets it fill this private property.
        /// </summary>
        [JsonProperty("OVERLAY")] private object Overlay { get; set; }

        /// <summary>
        /// The zone's overlays; the file gives one object or an array of them.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<Overlay> Overlays
        {
            get
            {
                // Each read converts the stored token again and returns a new list. An array of
                // two overlays gives a list of two, one object gives a list of one, and a missing
                // or other value gives an empty list.
                if (Overlay is Newtonsoft.Json.Linq.JArray array) return array.ToObject<List<Overlay>>();
                if (Overlay is Newtonsoft.Json.Linq.JObject single) return new List<Overlay> { single.ToObject<Overlay>() };
                return new List<Overlay>();
            }
        }
    }

    internal class Overlay
    {
        [JsonProperty("-collection")] public string Collection { get; set; }
        [JsonProperty("-name")] public string Name { get; set; }
        [JsonProperty("-caption")] public string Caption { get; set; }
    }
}
