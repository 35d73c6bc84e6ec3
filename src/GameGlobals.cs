/*
 * Prefix that forces the minimum player count to one and skips the original.
 */
namespace BetterReady
{
    public static partial class Patches
    {
        public static class GameGlobals
        {
            public static bool MinPlayerCount(ref int __result)
            {
                __result = 1;
                return false;
            }
        }
    }
}
