/*
 * Stand-in for the game, which can't be had here: the lobby, its countdown, the network manager
 * and its players, with the game's own minimum player count, button layout and ready check.
 * SetAsReady and StartCountdown print a line, so a run shows when they are reached.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Milkstone.Utils;
using UnityEngine;

public static class GameGlobals
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int MinPlayerCount()
    {
        return 2;
    }
}

public enum Teams
{
    Red,
    Blue
}

public class UIButton : MonoBehaviour
{
}

public class MatchLobby : MonoBehaviour
{
    public string StartGameButtonTag = "StartGameButton";
    public string SetAsReadyButtonTag = "SetAsReadyButton";

    private void Awake()
    {
        new GameObject("Lobby" + StartGameButtonTag, gameObject).AddComponent(typeof(UIButton));
        new GameObject("Lobby" + SetAsReadyButtonTag, gameObject).AddComponent(typeof(UIButton));
    }

    private void SetAsReady()
    {
        Console.WriteLine("MatchLobby.SetAsReady: the player is ready");
    }

    private void UpdateHostButtons()
    {
        SceneUtils.GetComponentInChildrenWithSuffix<UIButton>(gameObject, StartGameButtonTag, true).gameObject.SetActive(true);
        SceneUtils.GetComponentInChildrenWithSuffix<UIButton>(gameObject, SetAsReadyButtonTag, true).gameObject.SetActive(false);
    }

    public void StartCountdown()
    {
        Console.WriteLine("MatchLobby.StartCountdown: the countdown starts");
    }
}

// The engine and the plug-in reach these private fields by reflection only.
#pragma warning disable CS0169, CS0414
public class LobbyCountdown : MonoBehaviour
{
    private static LobbyCountdown instance;
    private MatchLobby matchLobby;

    private void Awake()
    {
        instance = this;
    }
}

public class MilkNetworkPlayerBehaviour : MonoBehaviour
{
    public bool readyToBegin;
}

public class WhiteNoiseNetworkPlayerBehaviour : MonoBehaviour
{
    private Teams? selectedTeam = null;
}
#pragma warning restore CS0169, CS0414

public class MilkNetworkManager : MonoBehaviour
{
    public List<MilkNetworkPlayerBehaviour> Slots = new List<MilkNetworkPlayerBehaviour>();
    private bool readyToBegin;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CheckReadyToBegin()
    {
        int ready = 0;
        foreach (MilkNetworkPlayerBehaviour slot in Slots)
        {
            if (slot != null)
            {
                if (!slot.readyToBegin)
                {
                    return false;
                }
                ready++;
            }
        }

        readyToBegin = ready >= GameGlobals.MinPlayerCount();
        return readyToBegin;
    }
}

namespace Milkstone.Utils
{
    public static class SceneUtils
    {
        public static T GetComponentInChildrenWithSuffix<T>(GameObject gameObject, string suffix, bool includeInactive) where T : Component
        {
            foreach (GameObject child in gameObject.children)
            {
                if ((includeInactive || child.activeSelf) && child.name.EndsWith(suffix) && child.GetComponent(typeof(T)) is T component)
                {
                    return component;
                }
            }

            return null;
        }
    }
}
