/*
 * Harmony patches for the match lobby that disable its own ready step and, after each host button
 * update, hide the start button and show the ready button instead.
 */
using Milkstone.Utils;

namespace BetterReady
{
    public static partial class Patches
    {
        public static class MatchLobby
        {
            public static bool SetAsReady()
            {
                // Returning false skips the original SetAsReady entirely.
                return false;
            }

            public static void UpdateHostButtons(global::MatchLobby __instance)
            {
                Milkstone.Utils.SceneUtils.GetComponentInChildrenWithSuffix<UIButton>(__instance.gameObject, __instance.StartGameButtonTag, true).gameObject.SetActive(false);
                Milkstone.Utils.SceneUtils.GetComponentInChildrenWithSuffix<UIButton>(__instance.gameObject, __instance.SetAsReadyButtonTag, true).gameObject.SetActive(true);
            }
        }
    }
}
