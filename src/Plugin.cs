/*
 * Registers a BepInEx plugin whose Awake installs four Harmony patches on the game's lobby and
 * network types. Each patch points at the static method of the same name in the nested Patches
 * classes. Three are prefixes that can replace the game method, while the UpdateHostButtons one is
 * a postfix that runs after the game's own button layout.
 */
using BepInEx;
using HarmonyLib;

namespace BetterReady
{
    [BepInPlugin("com.dalrobex.betterready", "Better Ready", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        internal static Plugin instance;
        /// <summary>
        /// Harmony instance keyed by the GUID from the BepInPlugin attribute; it owns every patch
        /// made in Awake.
        /// </summary>
        private readonly Harmony harmony;
        private Plugin()
        {
            harmony = new Harmony(Info.Metadata.GUID);
        }

        void Awake()
        {
            instance = this;

            harmony.Patch(typeof(GameGlobals)
                .GetMethod("MinPlayerCount"), new HarmonyMethod(typeof(Patches.GameGlobals)
                .GetMethod("MinPlayerCount", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)));

            harmony.Patch(typeof(MatchLobby)
                .GetMethod("SetAsReady", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance), new HarmonyMethod(typeof(Patches.MatchLobby)
                .GetMethod("SetAsReady", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)));

            // Passed by name as postfix, because the second positional argument of Patch is the
            // prefix.
            harmony.Patch(typeof(MatchLobby)
                .GetMethod("UpdateHostButtons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance), postfix: new HarmonyMethod(typeof(Patches.MatchLobby)
                .GetMethod("UpdateHostButtons", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)));

            harmony.Patch(typeof(MilkNetworkManager)
                .GetMethod("CheckReadyToBegin"), new HarmonyMethod(typeof(Patches.MilkNetworkManager)
                .GetMethod("CheckReadyToBegin", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)));
        }
    }
}
