using System.Collections.Generic;

public static partial class DracarysModHelper
{
    /// <summary>
    /// A saved player appearance. Every part exists on a new outfit, and each default is a value
    /// the appearance menus list, because PlayerJson.InitMenu reads them all straight into its
    /// lists. It is copied and saved through Json.NET, so every member is a plain property.
    /// </summary>
    public class Outfit
    {
        /// <summary>
        /// Model.ToString() text. The default is player_one.
        /// </summary>
        public string Model { get; set; } = "0x9B22DBAF";
        public FacialMp FacialMpProp { get; set; } = new FacialMp();
        public DecalOverlays decalOverlays { get; set; } = new DecalOverlays();
        public Accessories AccessoriesProp { get; set; } = new Accessories();

        // Component slots, in slot order (slot 10 is not kept).
        public SimpleDrawable Head { get; set; } = new SimpleDrawable();
        public SimpleDrawable Mask { get; set; } = new SimpleDrawable();
        public SimpleDrawable Hair { get; set; } = new SimpleDrawable();
        public SimpleDrawable Torso { get; set; } = new SimpleDrawable();
        public SimpleDrawable Legs { get; set; } = new SimpleDrawable();
        public SimpleDrawable HandsBack { get; set; } = new SimpleDrawable();
        public SimpleDrawable Shoes { get; set; } = new SimpleDrawable();
        public SimpleDrawable Teef { get; set; } = new SimpleDrawable();
        public SimpleDrawable Accessory { get; set; } = new SimpleDrawable();
        public SimpleDrawable Task { get; set; } = new SimpleDrawable();
        public SimpleDrawable Top { get; set; } = new SimpleDrawable();

        /// <summary>
        /// Face settings, applied to the freemode models only.
        /// </summary>
        public class FacialMp
        {
            public BlendData blendData { get; set; } = new BlendData();
            public MicroMorph microMorph { get; set; } = new MicroMorph();
            public int HairMainColor { get; set; }
            public int HairSecondaryColor { get; set; }
            public int EyeColor { get; set; }
            public OverlayData Overlay { get; set; } = new OverlayData();

            /// <summary>
            /// Parents are 0 to 46, mixes 0 to 1.
            /// </summary>
            public class BlendData
            {
                public int ShapeFather { get; set; }
                public int ShapeMother { get; set; }
                public int ToneFather { get; set; }
                public int ToneMother { get; set; }
                public float ShapeMix { get; set; } = 0.5f;
                public float ToneMix { get; set; } = 0.5f;
            }

            /// <summary>
            /// Face features from -1 to 1, in the game's feature order.
            /// </summary>
            public class MicroMorph
            {
                public float NoseWidth { get; set; }
                public float NosePeak { get; set; }
                public float NoseLength { get; set; }
                public float NoseBoneCurveness { get; set; }
                public float NoseTip { get; set; }
                public float NoseBoneTwist { get; set; }
                public float EyebrowUpDown { get; set; }
                public float EyebrowInOut { get; set; }
                public float CheekBonesUpDown { get; set; }
                public float CheekSidewaysBoneSize { get; set; }
                public float CheekBonesWidth { get; set; }
                public float EyeOpening { get; set; }
                public float LipThickness { get; set; }
                public float JawBoneWidth { get; set; }
                public float JawBoneShape { get; set; }
                public float ChinBoneUpDown { get; set; }
                public float ChinBoneLength { get; set; }
                public float ChinBoneShape { get; set; }
                public float ChinHole { get; set; }
                public float NeckThickness { get; set; }
            }

            /// <summary>
            /// Head overlays. The six hair and makeup ones also keep colours.
            /// </summary>
            public class OverlayData
            {
                public OverlayEntry Blemishes { get; set; } = new OverlayEntry();
                public OverlayWithCol FacialHair { get; set; } = new OverlayWithCol();
                public OverlayWithCol Eyebrows { get; set; } = new OverlayWithCol();
                public OverlayEntry Ageing { get; set; } = new OverlayEntry();
                public OverlayWithCol Makeup { get; set; } = new OverlayWithCol();
                public OverlayWithCol Blush { get; set; } = new OverlayWithCol();
                public OverlayEntry Complexion { get; set; } = new OverlayEntry();
                public OverlayEntry SunDamage { get; set; } = new OverlayEntry();
                public OverlayWithCol Lipstick { get; set; } = new OverlayWithCol();
                public OverlayEntry MolesFreckles { get; set; } = new OverlayEntry();
                public OverlayWithCol ChestHair { get; set; } = new OverlayWithCol();
                public OverlayEntry BodyBlemishes { get; set; } = new OverlayEntry();
                public OverlayEntry AddBodyBlemishes { get; set; } = new OverlayEntry();

                /// <summary>
                /// Variation 255 with opacity 1 is "no overlay".
                /// </summary>
                public class OverlayEntry
                {
                    public int Variation { get; set; } = 255;
                    public float Opacity { get; set; } = 1f;
                }

                public class OverlayWithCol
                {
                    public int Variation { get; set; } = 255;
                    public float Opacity { get; set; } = 1f;
                    public int MainColor { get; set; }
                    public int SecondaryColor { get; set; }
                }
            }
        }

        public class DecalOverlays
        {
            public TattooZones Tattoos { get; set; } = new TattooZones();
        }

        /// <summary>
        /// The tattoos worn, by body zone.
        /// </summary>
        public class TattooZones
        {
            public List<DecalEntry> Back { get; set; } = new List<DecalEntry>();
            public List<DecalEntry> Neck { get; set; } = new List<DecalEntry>();
            public List<DecalEntry> Head { get; set; } = new List<DecalEntry>();
            public List<DecalEntry> RightArm { get; set; } = new List<DecalEntry>();
            public List<DecalEntry> LeftArm { get; set; } = new List<DecalEntry>();
            public List<DecalEntry> RightLeg { get; set; } = new List<DecalEntry>();
            public List<DecalEntry> LeftLeg { get; set; } = new List<DecalEntry>();
            public List<DecalEntry> Torso { get; set; } = new List<DecalEntry>();
        }

        /// <summary>
        /// One tattoo, as named in the tattoo catalogue.
        /// </summary>
        public class DecalEntry
        {
            public string Name { get; set; }
            public string Collection { get; set; }
            public string Caption { get; set; }
        }

        /// <summary>
        /// Prop slots 0, 1, 2, 6 and 7.
        /// </summary>
        public class Accessories
        {
            public AccessoryEntry Hat { get; set; } = new AccessoryEntry();
            public AccessoryEntry Glasses { get; set; } = new AccessoryEntry();
            public AccessoryEntry Ear { get; set; } = new AccessoryEntry();
            public AccessoryEntry Watch { get; set; } = new AccessoryEntry();
            public AccessoryEntry Bangle { get; set; } = new AccessoryEntry();
        }

        /// <summary>
        /// Type -1 is an empty prop slot.
        /// </summary>
        public class AccessoryEntry
        {
            public int Type { get; set; } = -1;
            public int Texture { get; set; } = -1;
        }

        /// <summary>
        /// A component's drawable and texture; 0 and 0 are the model's first ones.
        /// </summary>
        public class SimpleDrawable
        {
            public int Type { get; set; }
            public int Texture { get; set; }
        }
    }
}
