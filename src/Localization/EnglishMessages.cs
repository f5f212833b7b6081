/*
 * Holds the English message catalog, keyed by message id. LanguageManager.Get reads it whenever
 * the selected language is anything other than "pt-BR". Its key set is meant to equal the
 * Portuguese catalog's, which LanguageManager.HaveLanguageParity checks. Templates use
 * composite-format placeholders and embedded "\n" line breaks.
 */
using System.Collections.Generic;

namespace TorreMex.UnrestrictedMineralPortals.Localization
{
    /// <summary>
    /// Static catalog with no behaviour of its own; only the shared Values table is exposed.
    /// </summary>
    internal static class EnglishMessages
    {
        /// <summary>
        /// Get runs string.Format only when arguments are passed, so a template's placeholders stay
        /// raw if it is requested without arguments. For example, "marker.created" expects two
        /// arguments, a name and a position. "marker.duplicate" uses {0} twice, and a single
        /// argument fills both. A literal brace would have to be doubled in templates that are
        /// formatted. The indexer-style initializer calls the setter, so a repeated key would
        /// quietly replace the earlier entry instead of throwing.
        /// </summary>
        internal static readonly IReadOnlyDictionary<string, string> Values = new Dictionary<string, string>
        {
            ["command.invalid"] = "Invalid command. Use /tp help to view the commands.",
            ["marker.empty"] = "You do not have any markers yet.\nUse /tp create markerName to create one.",
            ["marker.disabled"] = "Teleport markers are disabled.",
            ["marker.multiplayer_disabled"] = "Teleport markers are disabled on this server.",
            ["marker.player_unavailable"] = "The local player or world is not available yet.",
            ["marker.in_progress"] = "A teleport is already in progress.",
            ["marker.save_error"] = "Markers could not be saved. Check LogOutput.log.",
            ["command.internal_error"] = "An internal error occurred while processing the command.",
            ["marker.created"] = "Marker \"{0}\" created successfully.\nPosition: {1}",
            ["marker.duplicate"] = "A marker named \"{0}\" already exists.\nRemove it first with /tp delete {0}.",
            ["marker.removed"] = "Marker \"{0}\" removed successfully.",
            ["marker.not_found"] = "Marker \"{0}\" was not found.\nUse /tp list to view your markers.",
            ["marker.other_world"] = "Marker \"{0}\" belongs to another world and cannot be used here.",
            ["marker.limit"] = "You reached the limit of {0} markers in this world.",
            ["marker.cooldown"] = "Wait {0} seconds before using another teleport.",
            ["marker.teleported"] = "Teleported to \"{0}\".",
            ["marker.list.header"] = "Your markers: {0}",
            ["marker.other_world_count"] = "{0} marker(s) exist in other worlds.",
            ["command.reserved_name"] = "The name \"{0}\" is reserved and cannot be used as a marker.",
            ["command.help.title"] = "Teleport commands",
            ["command.help.create"] = "/tp create markerName\nCreates a marker at the player's current position and altitude.",
            ["command.help.teleport"] = "/tp markerName\nTeleports to an existing marker.",
            ["command.help.delete"] = "/tp delete markerName\nDeletes a marker created by the current player.",
            ["command.help.list"] = "/tp list\nLists all markers belonging to the player in the current world.",
            ["command.help.help"] = "/tp help\nDisplays this command list.",
            ["command.help.player"] = "/tp player playerName\nTeleports to another player connected to the same world.",
            ["command.help.autocomplete_tip"] = "Tip: press Tab while typing a marker or player name to use autocomplete.",
            ["teleport.player.success"] = "Teleported to player \"{0}\".",
            ["teleport.player.not_found"] = "Player \"{0}\" was not found in this world.\nUse /tp player and press Tab to view available players.",
            ["teleport.player.disconnected"] = "Player \"{0}\" is no longer connected.",
            ["teleport.player.self"] = "You cannot teleport to yourself.",
            ["teleport.player.none_connected"] = "There are no other players connected to this world.",
            ["teleport.player.multiple_found"] = "Multiple players were found:\n\n{0}\n\nEnter a more specific name or press Tab to autocomplete.",
            ["teleport.player.multiple_item"] = "- {0}",
            ["teleport.player.name_required"] = "Enter the player's name.\n\n/tp player playerName",
            ["teleport.player.invalid_position"] = "Could not obtain a valid position for player \"{0}\".",
            ["teleport.player.destination_blocked"] = "Could not find a safe position near player \"{0}\".",
            ["teleport.player.unavailable"] = "Teleporting to players is not available in this game version.",
            ["teleport.player.feature_disabled"] = "Teleporting to players is disabled.",
            ["teleport.player.position_unavailable"] = "The position of player \"{0}\" is not available yet. Try again in a few seconds.",
            ["teleport.player.position_not_shared"] = "Player \"{0}\" is not sharing their position.",
            ["teleport.player.duplicate_name"] = "Multiple players named \"{0}\" are connected. The destination could not be determined safely."
        };
    }
}
