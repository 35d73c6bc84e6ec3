/*
 * Replaces the game's ready check. It finds the lobby countdown and its match lobby by reflection,
 * then counts ready slots, connections and team picks. When every condition holds, it marks the
 * manager ready and starts the countdown itself. If any of those objects is null, it returns true
 * so the game's own check runs instead.
 */
using HarmonyLib;
using UnityEngine.Networking;

namespace BetterReady
{
    public static partial class Patches
    {
        public static class MilkNetworkManager
        {
            public static bool CheckReadyToBegin(global::MilkNetworkManager __instance, ref bool __result)
            {
                // Instance is null here, so the indexer reads the static field named instance.
                Refractor milkstone_lobbyCountdown = new Refractor(null, "LobbyCountdown");

                if (milkstone_lobbyCountdown.Field["instance"] == null)
                {
                    return true;
                }

                milkstone_lobbyCountdown = new Refractor(milkstone_lobbyCountdown.Field["instance"], "LobbyCountdown");
                if (milkstone_lobbyCountdown.Instance == null)
                {
                    return true;
                }

                Refractor milkstone_matchLobby = new Refractor(milkstone_lobbyCountdown.Field["matchLobby"], typeof(global::MatchLobby));
                if (milkstone_matchLobby.Instance == null)
                {
                    return true;
                }

                // allReady stays true only while every non-null slot is ready; slotCount counts those
                // slots.
                bool allReady = true;
                int slotCount = 0;
                int whiteNoise_teamRed = 0;
                int whiteNoise_teamBlue = 0;

                foreach (MilkNetworkPlayerBehaviour s in __instance.Slots)
                {
                    if (s != null)
                    {
                        if (s.readyToBegin == false)
                        {
                            allReady = false;
                        }
                        slotCount++;

                        var type = AccessTools.TypeByName("WhiteNoiseNetworkPlayerBehaviour");
                        var component = s.GetComponent(type);

                        if (component != null)
                        {
                            // selectedTeam is a nullable Teams, so a player who has not chosen a
                            // team adds to neither count.
                            var team = (Teams?)type.GetField("selectedTeam", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(component);
                            if (!team.HasValue)
                            {
                                continue;
                            }
                            if (team == Teams.Red)
                            {
                                whiteNoise_teamRed++;
                            }
                            if (team == Teams.Blue)
                            {
                                whiteNoise_teamBlue++;
                            }
                        }
                    }
                }

                int connectionCount = 0;

                foreach (var c in NetworkServer.connections)
                {
                    if (c != null)
                    {
                        connectionCount++;
                    }
                }

                // Example: two occupied slots, both ready, two non-null connections, and one
                // player on Red with the other unset gives true. If no team is chosen at all, the
                // result is false. The slot-to-connection match is skipped when the server isn't
                // active.
                bool readyToBegin = (allReady && (!NetworkServer.active || slotCount == connectionCount) && (whiteNoise_teamRed > 0 || whiteNoise_teamBlue > 0));
                __result = readyToBegin;
                if (readyToBegin)
                {
                    // Sets the manager's private readyToBegin flag directly before starting the
                    // countdown.
                    typeof(global::MilkNetworkManager).GetField("readyToBegin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(__instance, readyToBegin);
                    ((global::MatchLobby)milkstone_matchLobby.Instance).StartCountdown();
                }

                // Returning false skips the original method, so __result is the answer the caller
                // sees.
                return false;
            }
        }
    }
}
