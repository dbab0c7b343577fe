// Stand-in of the game's script API (not the game): the physics-driven behaviour namespace, which the
// mod imports but does not use.
namespace GTA.NaturalMotion
{
    internal static class Euphoria { }
}
