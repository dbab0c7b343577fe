// Stand-in of the game's script API (not the game): the player and the game's name hash.
using System.Text;

namespace GTA
{
    public static partial class Game
    {
        public static Player Player { get; } = new Player();

        /// <summary>The game's case-insensitive 32-bit name hash (one-at-a-time hash of the lower-cased name).</summary>
        public static uint GenerateHash(string name)
        {
            if (name == null) return 0;
            uint h = 0;
            foreach (byte b in Encoding.UTF8.GetBytes(name.ToLowerInvariant()))
            {
                h += b;
                h += h << 10;
                h ^= h >> 6;
            }
            h += h << 3;
            h ^= h >> 11;
            h += h << 15;
            return h;
        }
    }
}
