// Stand-in of the game's script API (not the game): native calls. Function.Call answers the natives
// listed in Natives.Invoke from the stand-in's state and returns default(T) for any other.

namespace GTA.Native
{
    /// <summary>The natives the mod names; the code also casts raw 64-bit native hashes to this type.</summary>
    public enum Hash : ulong
    {
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
        ADD_TO_CLOCK_TIME,
        ATTACH_ENTITY_TO_CARGOBOB,
        BEGIN_TEXT_COMMAND_DISPLAY_HELP,
        DETACH_ENTITY_FROM_CARGOBOB,
        DISPLAY_ONSCREEN_KEYBOARD,
        DRAW_LINE,
        DRAW_MARKER,
        END_TEXT_COMMAND_DISPLAY_HELP,
        GET_ANIM_DURATION,
        GET_DISABLED_CONTROL_NORMAL,
        GET_GROUND_Z_FOR_3D_COORD,
        GET_HASH_KEY,
        GET_NUMBER_OF_PED_DRAWABLE_VARIATIONS,
        GET_NUMBER_OF_PED_PROP_DRAWABLE_VARIATIONS,
        GET_NUMBER_OF_PED_PROP_TEXTURE_VARIATIONS,
        GET_NUMBER_OF_PED_TEXTURE_VARIATIONS,
        GET_ONSCREEN_KEYBOARD_RESULT,
        GET_PED_WEAPON_COMPONENT_TINT_INDEX,
        GET_PED_WEAPON_TINT_INDEX,
        GET_SCREEN_COORD_FROM_WORLD_COORD,
        GET_VEHICLE_XENON_LIGHT_COLOR_INDEX,
        IS_EXPLOSION_IN_AREA,
        IS_EXPLOSION_IN_SPHERE,
        IS_FLASH_LIGHT_ON,
        IS_IPL_ACTIVE,
        REMOVE_IPL,
        REQUEST_ANIM_DICT,
        REQUEST_IPL,
        RESET_PLAYER_STAMINA,
        SET_CURRENT_PED_WEAPON,
        SET_FLOATING_HELP_TEXT_STYLE,
        SET_FLOATING_HELP_TEXT_WORLD_POSITION,
        SET_OBJECT_TINT_INDEX,
        SET_PED_CAN_TELEPORT_TO_GROUP_LEADER,
        SET_PED_DESIRED_MOVE_BLEND_RATIO,
        _SET_PED_EYE_COLOR,
        _SET_PED_HEAD_BLEND_DATA,
        SET_PED_HEARING_RANGE,
        SET_PED_HIGHLY_PERCEPTIVE,
        SET_PED_MIN_MOVE_BLEND_RATIO,
        SET_PED_PROP_INDEX,
        SET_PED_SEEING_RANGE,
        SET_PED_TARGET_LOSS_RESPONSE,
        SET_PED_WEAPON_COMPONENT_TINT_INDEX,
        SET_PED_WEAPON_TINT_INDEX,
        SET_PLAYER_SPRINT,
        SET_STATE_OF_CLOSEST_DOOR_OF_TYPE,
        SET_VEHICLE_XENON_LIGHT_COLOR_INDEX,
        TASK_HELI_MISSION,
        UPDATE_ONSCREEN_KEYBOARD,
    }

    /// <summary>Receives a value a native writes back.</summary>
    public sealed class OutputArgument
    {
        internal object Value { get; set; }
        public T GetResult<T>() => Value == null ? default : Natives.Convert<T>(Value);
    }

    public static class Function
    {
        public static void Call(Hash hash, params object[] arguments) => Natives.Invoke(hash, arguments ?? new object[0]);
        public static T Call<T>(Hash hash, params object[] arguments)
        {
            object result = Natives.Invoke(hash, arguments ?? new object[0]);
            return result == null ? default : Natives.Convert<T>(result);
        }
    }
}
