/*
 * Does the loader's part and the game's part: loads the plug-in as a component, as the loader
 * does, then plays a lobby and a ready check with one player for each argument (Red, Blue, or -
 * for a player who picked no team).
 */
using System;
using Milkstone.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace BetterReady.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // AddComponent builds the plug-in through its constructor, where the BaseUnityPlugin
            // stub reads Info from the BepInPlugin attribute. It then runs the plug-in's Awake if
            // there is one, so any Awake work is done before the next line.
            Plugin plugin = (Plugin)new GameObject("BepInEx").AddComponent(typeof(Plugin));
            // The stub game returns 2 from MinPlayerCount, and the tests expect 1 once the plug-in
            // is loaded, so this line shows whether loading changed it. Info.Metadata is null for
            // a class without the attribute, and reading GUID would then throw.
            Console.WriteLine("Loaded " + plugin.Info.Metadata.GUID + "; MinPlayerCount() = " + GameGlobals.MinPlayerCount());

            MatchLobby lobby = (MatchLobby)new GameObject("Lobby").AddComponent(typeof(MatchLobby));
            Component countdown = new GameObject("Countdown").AddComponent(typeof(LobbyCountdown));
            // The countdown's matchLobby field is private, so it is set by reflection. The tests
            // expect the ready check to start no countdown while it is null. A fresh
            // LobbyCountdown's Awake has also stored it as the static instance.
            new Refractor(countdown, typeof(LobbyCountdown)).Field["matchLobby"] = lobby;
            Refractor game = new Refractor(lobby, typeof(MatchLobby));
            // Both lobby methods are private and take no arguments, hence the null argument list.
            // The stub's SetAsReady prints a line, which the tests expect not to appear with the
            // plug-in loaded.
            game["SetAsReady"](null);
            game["UpdateHostButtons"](null);
            // Left to the stub, UpdateHostButtons shows the start button and hides the ready one;
            // the tests expect the reverse with the plug-in loaded.
            foreach (string tag in new[] { lobby.StartGameButtonTag, lobby.SetAsReadyButtonTag })
            {
                Console.WriteLine(tag + " shown: " + SceneUtils.GetComponentInChildrenWithSuffix<UIButton>(lobby.gameObject, tag, true).gameObject.activeSelf);
            }

            MilkNetworkManager manager = (MilkNetworkManager)new GameObject("Network").AddComponent(typeof(MilkNetworkManager));
            NetworkServer.active = true;
            foreach (string team in args)
            {
                GameObject player = new GameObject("Player " + (manager.Slots.Count + 1) + " (" + team + ")");
                manager.Slots.Add((MilkNetworkPlayerBehaviour)player.AddComponent(typeof(MilkNetworkPlayerBehaviour)));
                // "-" leaves the player's private team empty. Any other argument goes through
                // Enum.Parse, which throws for text that is neither a Teams name nor a number.
                new Refractor(player.AddComponent(typeof(WhiteNoiseNetworkPlayerBehaviour)), typeof(WhiteNoiseNetworkPlayerBehaviour)).Field["selectedTeam"] = team == "-" ? null : Enum.Parse<Teams>(team);
                // One connection per player keeps the connection count equal to the slot count,
                // which the tests expect the check to require while the server is active.
                NetworkServer.connections.Add(new NetworkConnection());
            }

            foreach (MilkNetworkPlayerBehaviour player in manager.Slots)
            {
                // Players become ready one at a time. The stub's check returns false while any
                // non-null slot is unready, so under it only the last line printed can be true.
                player.readyToBegin = true;
                Console.WriteLine(player.gameObject.name + " ready: CheckReadyToBegin() = " + manager.CheckReadyToBegin());
            }

            // The stub's check stores its result in this private field only when it finds no
            // unready slot, so an early false return leaves the previous value.
            Console.WriteLine("readyToBegin = " + new Refractor(manager, typeof(MilkNetworkManager)).Field["readyToBegin"]);
        }
    }
}
