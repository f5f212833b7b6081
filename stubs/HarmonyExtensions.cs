// Stand-in for the one member of the mod loader's own Harmony build that Lib.Harmony lacks:
// UnpatchSelf, handed on to Lib.Harmony's UnpatchAll for this instance's id.
namespace HarmonyLib;

public static class HarmonyExtensions
{
    /// <summary>
    /// Removes the patches made under this instance's id, and no others.
    /// </summary>
    public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}
