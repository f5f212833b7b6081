/*
 * Forces the patched teleportability result to true whenever PortalRestrictionService allows
 * teleport. A debug line is logged only when an originally false result is overridden; otherwise
 * the result is left alone.
 */
using HarmonyLib;
using TorreMex.UnrestrictedMineralPortals.Configuration;
using TorreMex.UnrestrictedMineralPortals.Services;

namespace TorreMex.UnrestrictedMineralPortals.Patches;

internal static class PortalRestrictionPatch
{
    internal static void Postfix(ref bool __result)
    {
        if (!PortalRestrictionService.ShouldAllowTeleport())
        {
            return;
        }

        if (!__result && ModConfig.DebugLogging.Value)
        {
            Plugin.Log.LogDebug(
                "Overriding Inventory.IsTeleportable result for portal travel.");
        }

        __result = true;
    }
}
