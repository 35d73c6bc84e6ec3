/*
 * The plug-in's jobs and the ready check's branches, after loading the plug-in once as the loader
 * does. Nothing runs in parallel, as the tests share the engine's static state.
 */
using System;
using System.IO;
using Milkstone.Utils;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BetterReady.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own lobby, manager,
    /// countdown and captured output. The plug-in, NetworkServer and LobbyCountdown's static
    /// instance are shared across tests.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// Receives all console output of a test, so CountdownsStarted and the SetAsReady check can
        /// read what the stub game printed.
        /// </summary>
        private readonly StringWriter console = new StringWriter();
        private readonly MatchLobby lobby = (MatchLobby)new GameObject("Lobby").AddComponent(typeof(MatchLobby));
        private readonly MilkNetworkManager manager = (MilkNetworkManager)new GameObject("Network").AddComponent(typeof(MilkNetworkManager));
        /// <summary>
        /// Made after the lobby, so its Awake points the static LobbyCountdown instance at this
        /// test's countdown, even if an earlier test cleared it.
        /// </summary>
        private readonly Component countdown = new GameObject("Countdown").AddComponent(typeof(LobbyCountdown));

        /// <summary>
        /// Runs once before the first test, so the plug-in is loaded a single time for the whole
        /// class.
        /// </summary>
        static PluginTests()
        {
            new GameObject("BepInEx").AddComponent(typeof(Plugin));
        }

        public PluginTests()
        {
            // The connection list and the active flag are static, so they are reset here.
            // Otherwise players from earlier tests, and a server left inactive by a theory row,
            // would carry over.
            Console.SetOut(console);
            new Refractor(countdown, typeof(LobbyCountdown)).Field["matchLobby"] = lobby;
            NetworkServer.active = true;
            NetworkServer.connections.Clear();
        }

        /// <summary>
        /// Each player gets a slot, a team component holding team (null for none) and one
        /// connection. Slots and connections therefore stay matched unless a test adds more.
        /// </summary>
        private void AddPlayer(bool ready, Teams? team)
        {
            GameObject player = new GameObject("Player");
            MilkNetworkPlayerBehaviour slot = (MilkNetworkPlayerBehaviour)player.AddComponent(typeof(MilkNetworkPlayerBehaviour));
            slot.readyToBegin = ready;
            new Refractor(player.AddComponent(typeof(WhiteNoiseNetworkPlayerBehaviour)), typeof(WhiteNoiseNetworkPlayerBehaviour)).Field["selectedTeam"] = team;
            manager.Slots.Add(slot);
            NetworkServer.connections.Add(new NetworkConnection());
        }

        private int CountdownsStarted()
        {
            // Split gives one more piece than there are matches: two StartCountdown lines give
            // three pieces, so the result is 2.
            return console.ToString().Split("StartCountdown").Length - 1;
        }

        [Fact]
        public void LoadingInstallsThePatches()
        {
            // The stub returns 2, so a result of 1 shows the plug-in changed the method on load.
            Assert.Equal(1, GameGlobals.MinPlayerCount());
        }

        [Fact]
        public void LobbySetAsReadyIsSkipped()
        {
            new Refractor(lobby, typeof(MatchLobby))["SetAsReady"](null);

            // The stub's SetAsReady prints a line holding its own name, so its absence shows the
            // body did not run.
            Assert.DoesNotContain("SetAsReady", console.ToString());
        }

        [Fact]
        public void HostSeesTheReadyButtonInsteadOfStart()
        {
            new Refractor(lobby, typeof(MatchLobby))["UpdateHostButtons"](null);

            // The stub alone shows Start and hides SetAsReady; the expected state is the reverse.
            Assert.False(SceneUtils.GetComponentInChildrenWithSuffix<UIButton>(lobby.gameObject, lobby.StartGameButtonTag, true).gameObject.activeSelf);
            Assert.True(SceneUtils.GetComponentInChildrenWithSuffix<UIButton>(lobby.gameObject, lobby.SetAsReadyButtonTag, true).gameObject.activeSelf);
        }

        [Fact]
        public void ReadyCheckSetsReadyAndStartsTheCountdown()
        {
            AddPlayer(true, Teams.Red);
            AddPlayer(true, null);
            // A null slot and a null connection keep both counts at 3. The stub's check skips null
            // slots, and the expected true shows one player with a team is enough.
            manager.Slots.Add(null);
            NetworkServer.connections.Add(null);

            Assert.True(manager.CheckReadyToBegin());
            Assert.Equal(true, new Refractor(manager, typeof(MilkNetworkManager)).Field["readyToBegin"]);
            Assert.Equal(1, CountdownsStarted());
        }

        [Theory]
        [InlineData("instance")]
        [InlineData("matchLobby")]
        public void ReadyCheckHandsOverToTheGameWithoutCountdownOrLobby(string missing)
        {
            // Clearing the static instance does not leak into later tests, because the next test's
            // countdown sets it again in Awake.
            new Refractor(countdown, typeof(LobbyCountdown)).Field[missing] = null;
            AddPlayer(true, null);
            AddPlayer(true, null);

            // The game's own check needs no team, where the plug-in's would give false.
            Assert.True(manager.CheckReadyToBegin());
            Assert.Equal(0, CountdownsStarted());
        }

        /// <summary>
        /// Rows: no team gives false, and a second player who is not ready gives false. Three
        /// connections for two slots give false while the server is active, but true and one
        /// countdown once it is not.
        /// </summary>
        [Theory]
        [InlineData(null, true, 0, true, false)]
        [InlineData(Teams.Red, false, 0, true, false)]
        [InlineData(Teams.Red, true, 1, true, false)]
        [InlineData(Teams.Red, true, 1, false, true)]
        public void ReadyCheckNeedsATeamReadySlotsAndMatchingConnections(Teams? team, bool otherReady, int extraConnections, bool serverActive, bool expected)
        {
            AddPlayer(true, team);
            AddPlayer(otherReady, null);
            // Each extra connection leaves the count above the slot count of 2.
            for (int i = 0; i < extraConnections; i++)
            {
                NetworkServer.connections.Add(new NetworkConnection());
            }
            NetworkServer.active = serverActive;

            Assert.Equal(expected, manager.CheckReadyToBegin());
            Assert.Equal(expected ? 1 : 0, CountdownsStarted());
        }
    }
}
