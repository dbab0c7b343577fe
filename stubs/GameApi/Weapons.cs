// Stand-in of the game's script API (not the game): the weapons a ped carries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GTA
{
    public sealed class WeaponCollection : IEnumerable<Weapon>
    {
        private readonly Ped owner;
        private readonly Dictionary<WeaponHash, Weapon> weapons = new Dictionary<WeaponHash, Weapon>();
        private WeaponHash current = WeaponHash.Unarmed;

        internal WeaponCollection(Ped owner) { this.owner = owner; }

        /// <summary>Any weapon, carried or not; HasWeapon tells which are carried.</summary>
        public Weapon this[WeaponHash hash]
        {
            get
            {
                if (!weapons.TryGetValue(hash, out Weapon w)) weapons[hash] = w = new Weapon(hash);
                return w;
            }
        }

        public Weapon Current => this[HasWeapon(current) ? current : WeaponHash.Unarmed];
        /// <summary>Carried weapons, counting the fists.</summary>
        public int Count => weapons.Values.Count(w => w.IsPresent && w.Hash != WeaponHash.Unarmed) + 1;

        public bool HasWeapon(WeaponHash hash) => hash == WeaponHash.Unarmed || (weapons.TryGetValue(hash, out Weapon w) && w.IsPresent);

        /// <summary>
        /// Here isAmmoLoaded is ignored and the added ammo is capped at this stub's fixed MaxAmmo,
        /// whereas the real call passes both flags to the game's give-weapon native.
        /// </summary>
        public Weapon Give(WeaponHash hash, int ammoCount, bool equipNow, bool isAmmoLoaded)
        {
            Weapon w = this[hash];
            w.IsPresent = true;
            w.Ammo = System.Math.Min(w.MaxAmmo, w.Ammo + ammoCount);
            if (equipNow) current = hash;
            return w;
        }

        /// <summary>
        /// equipNow is ignored: a carried weapon always becomes current at once, where the real
        /// call hands equipNow to the game.
        /// </summary>
        public bool Select(WeaponHash hash, bool equipNow = true)
        {
            if (!HasWeapon(hash)) return false;
            current = hash;
            return true;
        }

        public void Remove(WeaponHash hash)
        {
            weapons.Remove(hash);
            if (current == hash) current = WeaponHash.Unarmed;
        }
        public void RemoveAll()
        {
            weapons.Clear();
            current = WeaponHash.Unarmed;
        }

        public IEnumerator<Weapon> GetEnumerator() =>
            weapons.Values.Where(w => w.IsPresent && w.Hash != WeaponHash.Unarmed).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Weapon
    {
        internal Weapon(WeaponHash hash)
        {
            Hash = hash;
            IsPresent = hash == WeaponHash.Unarmed;
            Components = new WeaponComponentCollection();
        }

        public WeaponHash Hash { get; }
        internal bool IsPresent { get; set; }
        public WeaponGroup Group => WeaponGroups.Of(Hash);
        private int ammo;
        /// <summary>Setting it on a weapon the ped does not hold gives the ped that weapon.</summary>
        public int Ammo { get => ammo; set { ammo = value; IsPresent = true; } }
        /// <summary>
        /// Fixed caps by group (1, 25 or 9999), whereas the real property asks the game for the
        /// weapon's maximum ammo.
        /// </summary>
        public int MaxAmmo => Group == WeaponGroup.Melee || Group == WeaponGroup.Unarmed ? 1
            : Group == WeaponGroup.Thrown ? 25 : 9999;
        public bool InfiniteAmmo { get; set; }
        public bool InfiniteAmmoClip { get; set; }
        public WeaponTint Tint { get; set; }
        public WeaponComponentCollection Components { get; }
        public static explicit operator WeaponHash(Weapon weapon) => weapon.Hash;
    }

    public sealed class WeaponComponentCollection : IEnumerable<WeaponComponent>
    {
        private readonly Dictionary<WeaponComponentHash, WeaponComponent> components = new Dictionary<WeaponComponentHash, WeaponComponent>();

        public WeaponComponent this[WeaponComponentHash hash]
        {
            get
            {
                if (!components.TryGetValue(hash, out WeaponComponent c)) components[hash] = c = new WeaponComponent(hash);
                return c;
            }
        }
        public IEnumerator<WeaponComponent> GetEnumerator() => components.Values.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class WeaponComponent
    {
        internal WeaponComponent(WeaponComponentHash hash) { ComponentHash = hash; }
        public WeaponComponentHash ComponentHash { get; }
        public bool Active { get; set; }
    }

    public struct WeaponAsset
    {
        /// <summary>
        /// The hash is dropped, so every converted asset is the default one, unlike the real
        /// conversion, which keeps the weapon's hash.
        /// </summary>
        public static implicit operator WeaponAsset(WeaponHash hash) => new WeaponAsset();
    }

    /// <summary>The group of each weapon, told from its name.</summary>
    internal static class WeaponGroups
    {
        private static readonly Dictionary<WeaponHash, WeaponGroup> groups = Enum.GetValues(typeof(WeaponHash))
            .Cast<WeaponHash>().Distinct().ToDictionary(h => h, h => Classify(h.ToString()));

        public static WeaponGroup Of(WeaponHash hash) => groups.TryGetValue(hash, out WeaponGroup g) ? g : WeaponGroup.Unarmed;

        private static WeaponGroup Classify(string n)
        {
            string[] melee = { "Knife", "Nightstick", "Hammer", "Bat", "GolfClub", "Crowbar", "Bottle", "SwitchBlade", "BattleAxe",
                "PoolCue", "Wrench", "StoneHatchet", "CandyCane", "Dagger", "Hatchet", "KnuckleDuster", "Machete", "Flashlight" };
            string[] heavy = { "GrenadeLauncher", "GrenadeLauncherSmoke", "CompactGrenadeLauncher", "CompactEMPLauncher", "RPG", "Minigun",
                "Widowmaker", "SnowballLauncher", "HomingLauncher", "Firework", "Railgun", "RailgunXmas3" };
            string[] thrown = { "Grenade", "StickyBomb", "SmokeGrenade", "BZGas", "Molotov", "PipeBomb", "ProximityMine", "Snowball",
                "Ball", "Flare", "AcidPackage" };
            string[] mg = { "MG", "CombatMG", "CombatMGMk2", "Gusenberg", "UnholyHellbringer" };
            string[] sniper = { "SniperRifle", "HeavySniper", "HeavySniperMk2", "MarksmanRifle", "MarksmanRifleMk2", "PrecisionRifle" };
            if (melee.Contains(n)) return WeaponGroup.Melee;
            if (heavy.Contains(n)) return WeaponGroup.Heavy;
            if (thrown.Contains(n)) return WeaponGroup.Thrown;
            if (mg.Contains(n)) return WeaponGroup.MG;
            if (sniper.Contains(n)) return WeaponGroup.Sniper;
            if (n.StartsWith("StunGun")) return WeaponGroup.Stungun;
            if (n == "PetrolCan" || n.EndsWith("JerryCan") || n == "FertilizerCan") return WeaponGroup.PetrolCan;
            if (n == "FireExtinguisher") return WeaponGroup.FireExtinguisher;
            if (n.Contains("Shotgun") || n == "Musket") return WeaponGroup.Shotgun;
            if (n.Contains("SMG") || n == "CombatPDW" || n == "MachinePistol") return WeaponGroup.SMG;
            if (n.Contains("Pistol") || n.Contains("Revolver") || n == "FlareGun" || n == "UpNAtomizer") return WeaponGroup.Pistol;
            if (n.Contains("Rifle") || n.Contains("rifle") || n.Contains("Carbine")) return WeaponGroup.AssaultRifle;
            return WeaponGroup.Unarmed;
        }
    }
}
