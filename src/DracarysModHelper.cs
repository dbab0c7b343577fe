using System;
using System.Collections.Generic;
using System.Drawing;
using GTA;
using GTA.Math;
using GTA.Native;

/// <summary>
/// Shared helpers of the mod: the player ped, the shared random generator, small maths, on-screen
/// messages, movement and task shortcuts, and the catalogues embedded in the assembly.
/// </summary>
public static partial class DracarysModHelper
{
    /// <summary>
    /// Read again on every access, because a model change replaces the player's ped.
    /// </summary>
    public static Ped player => Game.Player.Character;

    public static Random rand = new Random();

    public static float Clamp(float value, float min, float max)
    {
        if (value < min) return min;
        if (value > max) return max;
        return value;
    }

    public static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    /// <summary>
    /// Maps value from [inMin, inMax] to [outMin, outMax]. The result is not clamped.
    /// </summary>
    public static float MapRange(float value, float inMin, float inMax, float outMin, float outMax)
    {
        return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
    }

    #region Messages
    public static void Notify(string text, bool blinking = false)
    {
        GTA.UI.Notification.Show(text, blinking);
    }

    public static void ShowSubtitle(string text, int duration = 2500)
    {
        GTA.UI.Screen.ShowSubtitle(text, duration);
    }

    /// <summary>
    /// The usual help box in the top-left corner, for this frame only.
    /// </summary>
    public static void HelpTextThisFrame(string text)
    {
        GTA.UI.Screen.ShowHelpTextThisFrame(text);
    }

    /// <summary>
    /// A floating help box pointing at a world position, for this frame only. The position is
    /// moved by the Help Text Offset settings: X along the camera's right vector and Y upwards, in
    /// metres.
    /// </summary>
    public static void HelpTextThisFrame(Vector3 at, string text)
    {
        Vector3 pos = at + GameplayCamera.RightVector * JsonDatas.ZombiModDatas.Settings.HelpMessageOffsetX
            + new Vector3(0f, 0f, JsonDatas.ZombiModDatas.Settings.HelpMessageOffsetY);
        Function.Call(Hash.SET_FLOATING_HELP_TEXT_STYLE, 1, 1, 2, -1, 3, 0);
        Function.Call(Hash.SET_FLOATING_HELP_TEXT_WORLD_POSITION, 1, pos.X, pos.Y, pos.Z);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
        // A text component holds at most 99 characters, so longer texts are pushed in pieces.
        for (int i = 0; i < text.Length; i += 99)
        {
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text.Substring(i, Math.Min(99, text.Length - i)));
        }
        // Help slot 2 is the floating help box placed above.
        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 2, false, false, -1);
    }

    /// <summary>
    /// Marker values as the game numbers them.
    /// </summary>
    public enum MarkerType
    {
        MarkerTypeUpsideDownCone = 0,
        MarkerTypeDebugSphere = 28,
    }

    /// <summary>
    /// Draws one marker for this frame, with the same scale on every axis.
    /// </summary>
    public static void FastDebugMarker(Vector3 pos, float scale, Color color, MarkerType type)
    {
        Function.Call(Hash.DRAW_MARKER, (int)type, pos.X, pos.Y, pos.Z, 0f, 0f, 0f, 0f, 0f, 0f, scale, scale, scale,
            (int)color.R, (int)color.G, (int)color.B, (int)color.A, false, false, 2, false, 0, 0, false);
    }

    /// <summary>
    /// Draws a line for this frame.
    /// </summary>
    public static void DrawLaser(Vector3 from, Vector3 to, Color color)
    {
        Function.Call(Hash.DRAW_LINE, from.X, from.Y, from.Z, to.X, to.Y, to.Z, (int)color.R, (int)color.G, (int)color.B, (int)color.A);
    }
    #endregion

    #region Walk and turn
    /// <summary>
    /// NotStarted is idle, and also what a cancelled walk returns to. Finish means the ped stands
    /// at the spot, faces the target and is frozen.
    /// </summary>
    public enum GotoSteps
    {
        NotStarted = 0,
        Walking,
        Turning,
        Finish,
    }

    /// <summary>
    /// Shared by every caller of GoAndTurnTo. The caller resets it to NotStarted once it has
    /// handled Finish.
    /// </summary>
    public static GotoSteps goingstep { get; set; } = GotoSteps.NotStarted;

    /// <summary>
    /// Called once per tick. It walks the ped to dest, stops within stopDistance, turns it to face
    /// face within maxAngle degrees, then freezes it and sets goingstep to Finish. Any move input
    /// during the walk or the turn clears the tasks and sets goingstep back to NotStarted.
    /// </summary>
    public static void GoAndTurnTo(Ped ped, Vector3 dest, Vector3 face, float stopDistance, int maxAngle)
    {
        switch (goingstep)
        {
            case GotoSteps.NotStarted:
                // When the target stands on the destination, the ped heads towards it from where
                // it is now.
                Vector3 from = dest.DistanceTo2D(face) > 0.01f ? dest : ped.Position;
                float heading = (float)(Math.Atan2(-(face.X - from.X), face.Y - from.Y) * 180.0 / Math.PI);
                ped.Task.SlideTo(dest, RotationToHeading(new Vector3(0f, 0f, heading)));
                goingstep = GotoSteps.Walking;
                break;
            case GotoSteps.Walking:
                if (AnyMovePressed())
                {
                    ped.Task.ClearAll();
                    goingstep = GotoSteps.NotStarted;
                }
                else if (ped.Position.DistanceTo2D(dest) <= stopDistance)
                {
                    ped.Task.ClearAll();
                    ped.Task.TurnTo(face);
                    goingstep = GotoSteps.Turning;
                }
                break;
            case GotoSteps.Turning:
                if (AnyMovePressed())
                {
                    ped.Task.ClearAll();
                    goingstep = GotoSteps.NotStarted;
                }
                else if (IsFacingPos(ped, face, maxAngle))
                {
                    ped.Task.ClearAll();
                    ped.IsPositionFrozen = true;
                    goingstep = GotoSteps.Finish;
                }
                break;
        }
    }

    /// <summary>
    /// True while any of the four on-foot move controls is pressed.
    /// </summary>
    public static bool AnyMovePressed()
    {
        return Game.IsControlPressed(GTA.Control.MoveUpOnly) || Game.IsControlPressed(GTA.Control.MoveDownOnly)
            || Game.IsControlPressed(GTA.Control.MoveLeftOnly) || Game.IsControlPressed(GTA.Control.MoveRightOnly);
    }

    /// <summary>
    /// True when the flat angle between the ped's forward vector and the direction to pos is at
    /// most maxAngle degrees.
    /// </summary>
    public static bool IsFacingPos(Ped ped, Vector3 pos, float maxAngle)
    {
        Vector3 dir = pos - ped.Position;
        Vector3 fwd = ped.ForwardVector;
        double lengths = Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y) * Math.Sqrt(fwd.X * fwd.X + fwd.Y * fwd.Y);
        if (lengths < 0.0001) return true;
        double cos = (dir.X * fwd.X + dir.Y * fwd.Y) / lengths;
        return Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos))) * 180.0 / Math.PI <= maxAngle;
    }

    /// <summary>
    /// The heading, from 0 to 360 degrees, of a rotation's Z.
    /// </summary>
    public static float RotationToHeading(Vector3 rotation)
    {
        return ((rotation.Z % 360f) + 360f) % 360f;
    }
    #endregion

    #region World
    /// <summary>
    /// Distance between two entities, or the flat distance when useZ is false.
    /// </summary>
    public static float Dist(Entity a, Entity b, bool useZ = true)
    {
        return useZ ? a.Position.DistanceTo(b.Position) : a.Position.DistanceTo2D(b.Position);
    }

    /// <summary>
    /// True when the position projects onto the screen.
    /// </summary>
    public static bool IsPositionInCamera(Vector3 pos)
    {
        OutputArgument x = new OutputArgument();
        OutputArgument y = new OutputArgument();
        return Function.Call<bool>(Hash.GET_SCREEN_COORD_FROM_WORLD_COORD, pos.X, pos.Y, pos.Z, x, y);
    }

    public static bool IsPlayingAnim(Ped ped, string dict, string clip)
    {
        return ped.IsPlayingAnimation(new CrClipAsset(dict, clip));
    }

    /// <summary>
    /// True when an explosion of any type is within radius of center.
    /// </summary>
    public static bool IsExplosionInSphere(Vector3 center, float radius)
    {
        return Function.Call<bool>(Hash.IS_EXPLOSION_IN_SPHERE, -1, center.X, center.Y, center.Z, radius);
    }

    /// <summary>
    /// Finds where an explosion of the given type is, within radius of center: the square around
    /// center is searched strip by strip, then cell by cell, with step-sized cells. Returns the
    /// centre of the first cell holding one, at center's height or on the ground when snapToGround
    /// is set, or Vector3.Zero when there is none.
    /// </summary>
    public static Vector3 FindExplosionInSphere(Vector3 center, int explosionType, float radius, float step, bool snapToGround)
    {
        float minZ = center.Z - radius;
        float maxZ = center.Z + radius;
        for (float x = -radius; x < radius; x += step)
        {
            if (!Function.Call<bool>(Hash.IS_EXPLOSION_IN_AREA, explosionType, center.X + x, center.Y - radius, minZ, center.X + x + step, center.Y + radius, maxZ)) continue;
            for (float y = -radius; y < radius; y += step)
            {
                if (!Function.Call<bool>(Hash.IS_EXPLOSION_IN_AREA, explosionType, center.X + x, center.Y + y, minZ, center.X + x + step, center.Y + y + step, maxZ)) continue;
                Vector3 found = new Vector3(center.X + x + step / 2f, center.Y + y + step / 2f, center.Z);
                return snapToGround ? GetGroundOfPosition(found) : found;
            }
        }
        return Vector3.Zero;
    }

    /// <summary>
    /// Ground keeps any point; RoadOrGround takes the street position next to the point when that
    /// one is still between the two distances.
    /// </summary>
    public enum RandomPosType
    {
        Ground,
        RoadOrGround,
    }

    /// <summary>
    /// A random point between minDistance and maxDistance around the ped, put on the ground unless
    /// onGround is false (it then keeps the ped's height). Vector3.Zero when no ground is found.
    /// </summary>
    public static Vector3 GetRandomSpawnPositionAroundPed(Ped ped, float minDistance, float maxDistance, RandomPosType type = RandomPosType.Ground, bool onGround = true)
    {
        double angle = rand.NextDouble() * 2.0 * Math.PI;
        float distance = minDistance + (float)rand.NextDouble() * (maxDistance - minDistance);
        Vector3 pos = ped.Position + new Vector3((float)Math.Cos(angle) * distance, (float)Math.Sin(angle) * distance, 0f);
        if (type == RandomPosType.RoadOrGround)
        {
            Vector3 street = World.GetNextPositionOnStreet(pos);
            float streetDistance = street.DistanceTo2D(ped.Position);
            if (street != Vector3.Zero && streetDistance >= minDistance && streetDistance <= maxDistance) pos = street;
        }
        return onGround ? GetGroundOfPosition(pos) : pos;
    }

    /// <summary>
    /// The point with its Z put on the highest ground below 1000, or Vector3.Zero when the game
    /// finds no ground there (or the point is Vector3.Zero itself).
    /// </summary>
    public static Vector3 GetGroundOfPosition(Vector3 pos)
    {
        if (pos == Vector3.Zero) return Vector3.Zero;
        OutputArgument groundZ = new OutputArgument();
        if (!Function.Call<bool>(Hash.GET_GROUND_Z_FOR_3D_COORD, pos.X, pos.Y, 1000f, groundZ, false, false)) return Vector3.Zero;
        return new Vector3(pos.X, pos.Y, groundZ.GetResult<float>());
    }

    public static void SetCurrentTintIndex(Prop prop, int tint)
    {
        Function.Call(Hash.SET_OBJECT_TINT_INDEX, prop, tint);
    }

    /// <summary>
    /// Reads back Model.ToString() text ("0x" and 8 hex digits). Other text is taken as a model
    /// name.
    /// </summary>
    public static Model StringToModel(string text)
    {
        if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return (int)Convert.ToUInt32(text, 16);
        return (Model)text;
    }

    public enum SeasonType
    {
        Normal,
        Xmas,
    }

    /// <summary>
    /// December is the Christmas season; every other month is normal.
    /// </summary>
    public static SeasonType CurrentSeason => DateTime.Now.Month == 12 ? SeasonType.Xmas : SeasonType.Normal;
    #endregion

    #region Peds and vehicles
    /// <summary>
    /// Equips the weapon; with equipNow it is put in hand at once, without the switch animation.
    /// </summary>
    public static void SetCurrentWeapon(Ped ped, WeaponHash weapon, bool equipNow = true)
    {
        Function.Call(Hash.SET_CURRENT_PED_WEAPON, ped, weapon, equipNow);
    }

    public static void SetMinMovementBlendRatio(Ped ped, float ratio)
    {
        Function.Call(Hash.SET_PED_MIN_MOVE_BLEND_RATIO, ped, ratio);
    }

    public static void SetDesiredMoveBlendRatio(Ped ped, PedMoveBlendRatio ratio)
    {
        Function.Call(Hash.SET_PED_DESIRED_MOVE_BLEND_RATIO, ped, ratio);
    }

    /// <summary>
    /// Sends the pilot to dest at speed. The only vehicle given here is the drop helicopter, so it
    /// uses the helicopter go-to mission, which hovers on arrival at least 30 m above the ground so
    /// the hooked crate clears it.
    /// </summary>
    public static void SimpleDriveTo(Ped driver, Vehicle vehicle, Vector3 dest, float speed)
    {
        Function.Call(Hash.TASK_HELI_MISSION, driver, vehicle, 0, 0, dest.X, dest.Y, dest.Z, 4, speed, 5f, -1f, -1, 30, -1f, 0);
    }

    public static void CargobobHookGrabEntity(Vehicle cargobob, Prop prop)
    {
        Function.Call(Hash.ATTACH_ENTITY_TO_CARGOBOB, cargobob, prop, -1, 0f, 0f, 0f);
    }

    public static void CargobobHookReleaseEntity(Vehicle cargobob, Prop prop)
    {
        Function.Call(Hash.DETACH_ENTITY_FROM_CARGOBOB, cargobob, prop);
    }
    #endregion

    #region Embedded catalogues
    private static List<AnimalData> animals;
    private static Zombimod.TattooRoot tattoos;

    /// <summary>
    /// The animal catalogue from the embedded Animals.json, read on first use.
    /// </summary>
    public static List<AnimalData> Animals => animals ?? (animals = Zombimod.Embeddedjsons.Load<List<AnimalData>>("Animals.json"));

    /// <summary>
    /// The tattoo catalogue from the embedded Tattoos.json, read on first use.
    /// </summary>
    internal static Zombimod.TattooRoot tattooDatas => tattoos ?? (tattoos = Zombimod.Embeddedjsons.Load<Zombimod.TattooRoot>("Tattoos.json"));
    #endregion
}

/// <summary>
/// One entry of the animal catalogue. Model is Model.ToString() text ("0x" and 8 hex digits) and
/// Name matches the Type of its Settings.PedsConfig entry.
/// </summary>
public class AnimalData
{
    public string Name { get; set; }
    public string Model { get; set; }
    public bool IsFleePed { get; set; }
    public bool IsBird { get; set; }
    public bool IsHostile { get; set; }
    public bool IsDog { get; set; }
    public bool IsSmall { get; set; }
}

/// <summary>
/// The extension form of DracarysModHelper.SetCurrentWeapon, as called on a ped.
/// </summary>
public static class DracarysModHelperExtensions
{
    public static void SetCurrentWeapon(this Ped ped, WeaponHash weapon, bool equipNow = true)
    {
        DracarysModHelper.SetCurrentWeapon(ped, weapon, equipNow);
    }
}
