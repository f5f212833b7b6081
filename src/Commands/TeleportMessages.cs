/*
 * Builds each reply text from a localization key through LanguageManager.Get, passing any
 * arguments as format values. Help and List assemble several pieces separated by blank lines.
 * Coordinates use two decimals in the current culture, so 12.5 shows as 12.50 or 12,50 depending
 * on locale. Player exposes the lookup for any key used by the player-teleport replies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TorreMex.UnrestrictedMineralPortals.Models;

namespace TorreMex.UnrestrictedMineralPortals.Commands;

internal static class TeleportMessages
{
    internal static string Invalid => Get("command.invalid");
    internal static string Empty => Get("marker.empty");
    internal static string Disabled => Get("marker.disabled");
    internal static string MultiplayerDisabled => Get("marker.multiplayer_disabled");
    internal static string PlayerUnavailable => Get("marker.player_unavailable");
    internal static string TeleportInProgress => Get("marker.in_progress");
    internal static string SaveError => Get("marker.save_error");
    internal static string InternalError => Get("command.internal_error");

    internal static string Created(TeleportMarker marker) => Get("marker.created", marker.Name, Coordinates(marker));
    internal static string Duplicate(string name) => Get("marker.duplicate", name);
    internal static string Removed(string name) => Get("marker.removed", name);
    internal static string NotFound(string name) => Get("marker.not_found", name);
    internal static string OtherWorld(string name) => Get("marker.other_world", name);
    internal static string Limit(int value) => Get("marker.limit", value);
    internal static string Cooldown(int seconds) => Get("marker.cooldown", seconds);
    internal static string Teleported(string name) => Get("marker.teleported", name);
    internal static string ReservedName(string name) => Get("command.reserved_name", name);
    internal static string Help(bool autocomplete)
    {
        var text = string.Join("\n\n", Get("command.help.title"), Get("command.help.create"), Get("command.help.teleport"),
            Get("command.help.player"), Get("command.help.delete"), Get("command.help.list"), Get("command.help.help"));
        // The autocomplete tip is appended only when autocomplete is enabled.
        return autocomplete ? text + "\n\n" + Get("command.help.autocomplete_tip") : text;
    }

    internal static string List(IReadOnlyList<TeleportMarker> markers, int otherWorldCount)
    {
        var text = new StringBuilder(Get("marker.list.header", markers.Count));
        // Markers are numbered from 1, in the order given.
        for (var index = 0; index < markers.Count; index++)
            text.Append($"\n\n{index + 1}. {markers[index].Name} — {Coordinates(markers[index])}");
        // The other-world count line is added only when the count is positive.
        if (otherWorldCount > 0)
            text.Append("\n\n" + Get("marker.other_world_count", otherWorldCount));
        return text.ToString();
    }

    private static string Coordinates(TeleportMarker marker) => string.Format(CultureInfo.CurrentCulture,
        "X: {0:F2}, Y: {1:F2}, Z: {2:F2}", marker.PositionX, marker.PositionY, marker.PositionZ);

    private static string Get(string key, params object[] values) => Localization.LanguageManager.Get(key, values);

    internal static string Player(string key, params object[] values) => Get(key, values);
}
