// Stand-in of the game's script API (not the game): the natives the stand-in answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using GTA.Math;

namespace GTA.Native
{
    internal static class Natives
    {
        private static readonly HashSet<string> ipls = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<(Hash, int), int> entityValues = new Dictionary<(Hash, int), int>();
        private static readonly Dictionary<(int, uint, uint), int> componentTints = new Dictionary<(int, uint, uint), int>();
        private static readonly Dictionary<(int, int), (int Variation, float Opacity, int MainColor, int SecondaryColor)> headOverlays = new Dictionary<(int, int), (int, float, int, int)>();
        private static readonly Dictionary<int, List<(uint Collection, uint Name)>> decorations = new Dictionary<int, List<(uint, uint)>>();
        private static bool keyboardOpen;
        private static int keyboardStatus = -1;
        private static string keyboardText;
        private static string helpText = "";

        // Counts the clothing natives answer with, so the outfit menus have something to list.
        private const int DrawableCount = 5, TextureCount = 3, OverlayCount = 10;

        internal static object Invoke(Hash hash, object[] a)
        {
            switch (hash)
            {
                case Hash.GET_HASH_KEY:
                    return Game.GenerateHash(a[0] as string);

                case Hash.REQUEST_IPL:
                    ipls.Add((string)a[0]);
                    return null;
                case Hash.REMOVE_IPL:
                    ipls.Remove((string)a[0]);
                    return null;
                case Hash.IS_IPL_ACTIVE:
                    return ipls.Contains((string)a[0]);

                // The on-screen keyboard answers with the next text queued in Host.KeyboardAnswers.
                case Hash.DISPLAY_ONSCREEN_KEYBOARD:
                    keyboardOpen = true;
                    keyboardStatus = 0;
                    keyboardText = null;
                    return null;
                case Hash.UPDATE_ONSCREEN_KEYBOARD:
                    if (keyboardOpen && Host.KeyboardAnswers.Count > 0)
                    {
                        keyboardText = Host.KeyboardAnswers.Dequeue();
                        keyboardOpen = false;
                        keyboardStatus = keyboardText == null ? 2 : 1;
                    }
                    return keyboardStatus;
                case Hash.GET_ONSCREEN_KEYBOARD_RESULT:
                    return keyboardText;

                // Help text built from components is shown when it ends.
                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP:
                    helpText = "";
                    return null;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    helpText += (string)a[0];
                    return null;
                case Hash.END_TEXT_COMMAND_DISPLAY_HELP:
                    Host.Show("help", helpText);
                    return null;

                case Hash.GET_ANIM_DURATION:
                    // Every animation has the same length, whatever dictionary and name are asked
                    // for, unlike the game, which gives each clip's own length in seconds.
                    return Ped.AnimationDurationMs / 1000f;
                case Hash.GET_NUMBER_OF_PED_DRAWABLE_VARIATIONS:
                case Hash.GET_NUMBER_OF_PED_PROP_DRAWABLE_VARIATIONS:
                    return DrawableCount;
                case Hash.GET_NUMBER_OF_PED_TEXTURE_VARIATIONS:
                case Hash.GET_NUMBER_OF_PED_PROP_TEXTURE_VARIATIONS:
                    return Int(a[2]) < 0 ? 0 : TextureCount; // drawable -1 is none: no textures
                case (Hash)0xCF1CE768BB43480E: // number of variations of a head overlay
                    return OverlayCount;
                case (Hash)0x48F44967FA05CC1E: // set a ped's head overlay: variation and opacity
                {
                    var key = (Entity(a[0]).Handle, Int(a[1]));
                    var overlay = HeadOverlay(key.Item1, key.Item2);
                    headOverlays[key] = (Int(a[2]), Float(a[3]), overlay.MainColor, overlay.SecondaryColor);
                    return null;
                }
                case (Hash)0x497BF74A7B9CB952: // set a ped's head overlay colours
                {
                    var key = (Entity(a[0]).Handle, Int(a[1]));
                    var overlay = HeadOverlay(key.Item1, key.Item2);
                    headOverlays[key] = (overlay.Variation, overlay.Opacity, Int(a[3]), Int(a[4]));
                    return null;
                }
                case (Hash)0x5F5D1665E352A839: // add a decoration (tattoo) to a ped, from collection and name hashes
                    Decorations(Entity(a[0]).Handle).Add((UInt(a[1]), UInt(a[2])));
                    return null;
                case (Hash)0x0E5173C163976E38: // clear a ped's decorations
                    Decorations(Entity(a[0]).Handle).Clear();
                    return null;

                case Hash.SET_VEHICLE_XENON_LIGHT_COLOR_INDEX:
                    entityValues[(Hash.GET_VEHICLE_XENON_LIGHT_COLOR_INDEX, Entity(a[0]).Handle)] = Int(a[1]);
                    return null;
                case Hash.GET_VEHICLE_XENON_LIGHT_COLOR_INDEX:
                    return entityValues.TryGetValue((hash, Entity(a[0]).Handle), out int xenon) ? xenon : 255;
                case Hash.SET_OBJECT_TINT_INDEX:
                    entityValues[(hash, Entity(a[0]).Handle)] = Int(a[1]);
                    return null;

                case Hash.SET_CURRENT_PED_WEAPON:
                    ((Ped)Entity(a[0])).Weapons.Select((WeaponHash)UInt(a[1]));
                    return null;
                case Hash.SET_PED_WEAPON_TINT_INDEX:
                    if (a[1] != null) ((Ped)Entity(a[0])).Weapons[(WeaponHash)UInt(a[1])].Tint = (WeaponTint)Int(a[2]);
                    return null;
                case Hash.GET_PED_WEAPON_TINT_INDEX:
                    return (int)((Ped)Entity(a[0])).Weapons[(WeaponHash)UInt(a[1])].Tint;
                case Hash.SET_PED_WEAPON_COMPONENT_TINT_INDEX:
                    componentTints[(Entity(a[0]).Handle, UInt(a[1]), UInt(a[2]))] = Int(a[3]);
                    return null;
                case Hash.GET_PED_WEAPON_COMPONENT_TINT_INDEX:
                    return componentTints.TryGetValue((Entity(a[0]).Handle, UInt(a[1]), UInt(a[2])), out int tint) ? tint : 0;
                case Hash.IS_FLASH_LIGHT_ON:
                    return ((Ped)Entity(a[0])).IsPlayer && Host.FlashLightOn;

                // The helicopter flies to its target at once and hovers at least that high above the ground.
                case Hash.TASK_HELI_MISSION:
                {
                    var target = new Vector3(Float(a[4]), Float(a[5]), Float(a[6]));
                    target.Z = System.Math.Max(target.Z, World.GroundHeight + Float(a[12]));
                    Entity(a[1]).Position = target;
                    return null;
                }
                case Hash.ATTACH_ENTITY_TO_CARGOBOB:
                    // The load hangs at a fixed offset five metres below the helicopter, and the
                    // native's other arguments are ignored, where the game hangs it from the hook
                    // on a rope.
                    if (!Entity(a[1]).IsAttachedTo(Entity(a[0]))) Entity(a[1]).AttachTo(Entity(a[0]), new Vector3(0, 0, -5));
                    return null;
                // The released load falls straight to the ground.
                case Hash.DETACH_ENTITY_FROM_CARGOBOB:
                {
                    Entity load = Entity(a[1]);
                    load.Detach();
                    Vector3 p = load.Position;
                    load.Position = new Vector3(p.X, p.Y, World.GroundHeight);
                    return null;
                }

                case Hash.GET_GROUND_Z_FOR_3D_COORD:
                    // The ground is one flat height everywhere, unlike the game's terrain, and a
                    // probe that starts below that height finds no ground at all.
                    if (Float(a[2]) < World.GroundHeight) return false;
                    ((OutputArgument)a[3]).Value = World.GroundHeight;
                    return true;
                case Hash.IS_EXPLOSION_IN_SPHERE:
                {
                    var centre = new Vector3(Float(a[1]), Float(a[2]), Float(a[3]));
                    float radius = Float(a[4]);
                    return World.IsExplosionIn(Int(a[0]), p => p.DistanceTo(centre) <= radius);
                }
                case Hash.IS_EXPLOSION_IN_AREA:
                {
                    var min = new Vector3(Float(a[1]), Float(a[2]), Float(a[3]));
                    var max = new Vector3(Float(a[4]), Float(a[5]), Float(a[6]));
                    return World.IsExplosionIn(Int(a[0]), p => p.X >= min.X && p.X <= max.X
                        && p.Y >= min.Y && p.Y <= max.Y && p.Z >= min.Z && p.Z <= max.Z);
                }
                case Hash.GET_SCREEN_COORD_FROM_WORLD_COORD:
                    return OnScreen(new Vector3(Float(a[0]), Float(a[1]), Float(a[2])), (OutputArgument)a[3], (OutputArgument)a[4]);

                // Every native not listed above does nothing and gives null, while in the game
                // each native has its own effect and result.
                default:
                    return null;
            }
        }

        /// <summary>Projects a point through the gameplay camera; true when it falls on the screen.</summary>
        private static bool OnScreen(Vector3 point, OutputArgument x, OutputArgument y)
        {
            Vector3 d = point - GameplayCamera.Position;
            float depth = Vector3.Dot(d, GameplayCamera.ForwardVector);
            if (depth <= 0) return false;
            float scale = (float)(0.5 / System.Math.Tan(GameplayCamera.FieldOfView * System.Math.PI / 360));
            float sx = 0.5f + Vector3.Dot(d, GameplayCamera.RightVector) / depth * scale;
            float sy = 0.5f - Vector3.Dot(d, GameplayCamera.UpVector) / depth * scale;
            x.Value = sx;
            y.Value = sy;
            return sx >= 0 && sx <= 1 && sy >= 0 && sy <= 1;
        }

        /// <summary>A ped's head overlay; variation 255 is none.</summary>
        internal static (int Variation, float Opacity, int MainColor, int SecondaryColor) HeadOverlay(int ped, int overlay) =>
            headOverlays.TryGetValue((ped, overlay), out var o) ? o : (255, 1f, 0, 0);

        /// <summary>The decorations a ped wears, as collection and name hashes.</summary>
        internal static List<(uint Collection, uint Name)> Decorations(int ped)
        {
            if (!decorations.TryGetValue(ped, out var list)) decorations[ped] = list = new List<(uint, uint)>();
            return list;
        }

        private static Entity Entity(object o) => o is Entity e ? e : o is Player p ? p.Character : World.GetEntity(Int(o));
        private static int Int(object o) => (int)Convert<long>(o);
        private static uint UInt(object o) => unchecked((uint)Convert<long>(o));
        private static float Float(object o) => Convert<float>(o);

        internal static T Convert<T>(object value)
        {
            if (value is T t) return t;
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (value is Enum) value = System.Convert.ToInt64(value);
            if (type.IsEnum) return (T)Enum.ToObject(type, value);
            if (type == typeof(uint) && value is long l) return (T)(object)unchecked((uint)l);
            if (type == typeof(int) && value is uint u) return (T)(object)unchecked((int)u);
            return (T)System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
