/*
 * Hides the inventory "cannot teleport" markers and strips their tooltip line while the mod is
 * enabled. It reaches the UI through reflected fields and rescans every InventoryGrid on a timer.
 */
using System.Reflection;
using TorreMex.UnrestrictedMineralPortals.Configuration;
using TorreMex.UnrestrictedMineralPortals.Utilities;
using UnityEngine;

namespace TorreMex.UnrestrictedMineralPortals.Services
{
    internal static class ItemRestrictionUiService
    {
        internal const string TooltipLocalizationKey = "$item_noteleport";
        /// <summary>
        /// The exact markup removed from tooltips. Any other formatting of the key would not match.
        /// </summary>
        private const string TooltipMarkup = "<color=orange>" + TooltipLocalizationKey + "</color>";
        private static readonly FieldInfo? ElementsField = GameCompatibility.FindInventoryElementsField();
        private static readonly FieldInfo? NoTeleportField = GameCompatibility.FindRestrictionIconField();
        /// <summary>
        /// Unscaled time of the next allowed scan. It is shared by every Tick call.
        /// </summary>
        private static float _nextRefresh;
        /// <summary>
        /// These two flags make each debug message appear at most once per session.
        /// </summary>
        private static bool _loggedComponentFound;
        private static bool _loggedComponentMissing;

        internal static bool IsCompatible => ElementsField is not null && NoTeleportField is not null;

        internal static void Tick()
        {
            if (!ModConfig.Enabled.Value || !IsCompatible || Time.unscaledTime < _nextRefresh) return;
            // Unscaled time keeps the quarter-second interval independent of pause or time scale.
            // A scan at 10.0 s blocks further scans until 10.25 s.
            _nextRefresh = Time.unscaledTime + 0.25f;
            var grids = Object.FindObjectsByType<InventoryGrid>(FindObjectsSortMode.None);
            foreach (var grid in grids)
                HideRestrictionIcons(grid);
        }

        /// <summary>
        /// Returns how many icons this call switched off. Icons already hidden are not counted, so
        /// a repeat scan of the same grid returns 0.
        /// </summary>
        internal static int HideRestrictionIcons(InventoryGrid? grid)
        {
            if (!ModConfig.Enabled.Value || grid is null
                || ElementsField?.GetValue(grid) is not System.Collections.IEnumerable elements)
                return 0;
            int count = 0;
            foreach (var element in elements)
            {
                if (element is null) continue;
                var icon = NoTeleportField?.GetValue(element) as Component;
                if (icon is null || !icon.gameObject.activeSelf) continue;
                icon.gameObject.SetActive(false);
                count++;
            }
            if (ModConfig.DebugLogging.Value && count > 0 && !_loggedComponentFound)
            {
                Plugin.Log.LogDebug($"InventoryGrid.Element.m_noteleport found; hidden in {count} visible slot(s). Further UI updates will not be logged.");
                _loggedComponentFound = true;
            }
            else if (ModConfig.DebugLogging.Value && count == 0 && !_loggedComponentMissing)
            {
                Plugin.Log.LogDebug("Active InventoryGrid scan completed without an active m_noteleport component to hide.");
                _loggedComponentMissing = true;
            }
            return count;
        }

        /// <summary>
        /// The newline-prefixed form is removed first so no empty line is left behind. The bare
        /// form then catches the case where the markup starts the text.
        /// </summary>
        internal static string RemoveRestrictionTooltip(string tooltip)
        {
            if (!ModConfig.Enabled.Value || string.IsNullOrEmpty(tooltip)) return tooltip;
            return tooltip
                .Replace("\n" + TooltipMarkup, string.Empty)
                .Replace(TooltipMarkup, string.Empty);
        }
    }
}
