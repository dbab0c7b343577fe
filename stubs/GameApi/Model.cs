// Stand-in of the game's script API (not the game): models, named by the game's 32-bit name hash.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    /// <summary>Every non-zero hash is a valid model that loads at once.</summary>
    public struct Model : IEquatable<Model>
    {
        private static readonly HashSet<int> animals = new HashSet<int>(new[]
        {
            "a_c_cat_01", "a_c_chickenhawk", "a_c_deer", "a_c_husky", "a_c_mtlion", "a_c_rabbit_01",
        }.Select(n => (int)Game.GenerateHash(n)));
        private static readonly HashSet<int> electric = new HashSet<int>(new[]
        {
            "voltic", "surge", "dilettante",
        }.Select(n => (int)Game.GenerateHash(n)));

        public Model(int hash) { Hash = hash; }
        public Model(string name) : this((int)Game.GenerateHash(name)) { }
        public Model(PedHash hash) : this((int)hash) { }
        public Model(VehicleHash hash) : this((int)hash) { }

        public int Hash { get; }
        public bool IsValid => Hash != 0;
        public bool IsInCdImage => Hash != 0;
        public bool IsLoaded => Hash != 0;
        /// <summary>
        /// Only the six models in animals count here, while the game reports every animal model as
        /// one, so any other animal reads as false.
        /// </summary>
        public bool IsAnimalPed => animals.Contains(Hash);
        public bool IsElectricVehicle => electric.Contains(Hash);

        public void Request() { }
        /// <summary>
        /// Returns at once without waiting, unlike the game's Request(timeout), which waits up to
        /// the timeout for the model to load.
        /// </summary>
        public bool Request(int timeout) => IsValid;
        public void MarkAsNoLongerNeeded() { }

        /// <summary>A one-metre box around the model's origin.</summary>
        public void GetDimensions(out Vector3 minimum, out Vector3 maximum)
        {
            minimum = new Vector3(-0.5f, -0.5f, -0.5f);
            maximum = new Vector3(0.5f, 0.5f, 0.5f);
        }

        public static implicit operator Model(int hash) => new Model(hash);
        public static implicit operator Model(string name) => new Model(name);
        public static implicit operator Model(PedHash hash) => new Model(hash);
        public static implicit operator Model(VehicleHash hash) => new Model(hash);
        public static explicit operator PedHash(Model model) => (PedHash)model.Hash;

        public bool Equals(Model other) => other.Hash == Hash;
        public override bool Equals(object obj) => obj is Model m && Equals(m);
        public override int GetHashCode() => Hash;
        public static bool operator ==(Model a, Model b) => a.Equals(b);
        public static bool operator !=(Model a, Model b) => !a.Equals(b);

        /// <summary>"0x" and the hash as 8 upper-case hex digits.</summary>
        public override string ToString() => "0x" + Hash.ToString("X8");
    }
}
