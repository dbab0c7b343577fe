// Stand-in of the game's script API (not the game): a vehicle's mods, which keep what is set, and its doors.
using System.Collections.Generic;
using System.Drawing;

namespace GTA
{
    public sealed class VehicleModCollection
    {
        private readonly Dictionary<VehicleModType, VehicleMod> mods = new Dictionary<VehicleModType, VehicleMod>();
        private readonly Dictionary<VehicleToggleModType, VehicleToggleMod> toggleMods = new Dictionary<VehicleToggleModType, VehicleToggleMod>();
        private readonly HashSet<VehicleNeonLight> neonsOn = new HashSet<VehicleNeonLight>();

        public VehicleMod this[VehicleModType type]
        {
            get
            {
                if (!mods.TryGetValue(type, out VehicleMod m)) mods[type] = m = new VehicleMod();
                return m;
            }
        }
        public VehicleToggleMod this[VehicleToggleModType type]
        {
            get
            {
                if (!toggleMods.TryGetValue(type, out VehicleToggleMod m)) toggleMods[type] = m = new VehicleToggleMod();
                return m;
            }
        }

        /// <summary>
        /// Does nothing: mods set here are kept whether or not it was called, whereas the game
        /// applies most mods only after the mod kit is installed.
        /// </summary>
        public void InstallModKit() { }
        public string LicensePlate { get; set; } = "STANDIN";
        public VehicleWheelType WheelType { get; set; }
        public VehicleColor PrimaryColor { get; set; }
        public VehicleColor SecondaryColor { get; set; }
        public VehicleColor TrimColor { get; set; }
        public VehicleColor DashboardColor { get; set; }
        public VehicleColor RimColor { get; set; }
        public VehicleColor PearlescentColor { get; set; }
        public Color CustomPrimaryColor { get; set; }
        public Color CustomSecondaryColor { get; set; }
        public Color TireSmokeColor { get; set; }
        public Color NeonLightsColor { get; set; }
        public bool IsNeonLightsOn(VehicleNeonLight light) => neonsOn.Contains(light);
        public void SetNeonLightsOn(VehicleNeonLight light, bool on)
        {
            if (on) neonsOn.Add(light);
            else neonsOn.Remove(light);
        }
    }

    public sealed class VehicleMod
    {
        public int Index { get; set; } = -1;
    }

    public sealed class VehicleToggleMod
    {
        public bool IsInstalled { get; set; }
    }

    public sealed class VehicleDoorCollection
    {
        private readonly Dictionary<VehicleDoorIndex, VehicleDoor> doors = new Dictionary<VehicleDoorIndex, VehicleDoor>();

        public VehicleDoor this[VehicleDoorIndex index]
        {
            get
            {
                if (!doors.TryGetValue(index, out VehicleDoor d)) doors[index] = d = new VehicleDoor();
                return d;
            }
        }
    }

    public sealed class VehicleDoor
    {
        /// <summary>
        /// Open and Close do nothing and no door state is kept, unlike the game, where they move
        /// the door.
        /// </summary>
        public void Open(bool loose = false, bool instantly = false) { }
        public void Close(bool instantly = false) { }
    }
}
