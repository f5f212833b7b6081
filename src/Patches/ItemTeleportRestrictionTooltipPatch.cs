/*
 * Replaces the patched method's tooltip string with the result of
 * ItemRestrictionUiService.RemoveRestrictionTooltip.
 */
using HarmonyLib;

namespace TorreMex.UnrestrictedMineralPortals.Patches;

internal static class ItemTeleportRestrictionTooltipPatch
{
    internal static void TooltipPostfix(ref string __result)
    {
        __result = Services.ItemRestrictionUiService.RemoveRestrictionTooltip(__result);
    }
}
