/*
 * Binds the marker, autocomplete and player-teleport settings. Each property stays null until Bind
 * runs. Marker settings share the "TeleportMarkers" section.
 */
using BepInEx.Configuration;

namespace TorreMex.UnrestrictedMineralPortals.Configuration
{
    internal static class TeleportMarkerConfig
    {
        internal static ConfigEntry<bool> Enabled { get; private set; }
        internal static ConfigEntry<int> MaxMarkersPerPlayer { get; private set; }
        internal static ConfigEntry<int> CooldownSeconds { get; private set; }
        internal static ConfigEntry<bool> AllowInMultiplayer { get; private set; }
        internal static ConfigEntry<bool> AutoCompleteEnabled { get; private set; }
        internal static ConfigEntry<int> AutoCompleteMaxSuggestions { get; private set; }
        internal static ConfigEntry<bool> AutoCompleteFuzzySearch { get; private set; }
        internal static ConfigEntry<bool> TeleportPlayersEnabled { get; private set; }

        internal static void Bind(ConfigFile config)
        {
            Enabled = config.Bind("TeleportMarkers", "Enabled", true,
                "Enable personal /tp marker commands.");
            // The description defines zero as no limit.
            MaxMarkersPerPlayer = config.Bind("TeleportMarkers", "MaxMarkersPerPlayer", 50,
                "Maximum markers per player per world. Zero means unlimited.");
            CooldownSeconds = config.Bind("TeleportMarkers", "CooldownSeconds", 3,
                "Seconds between marker teleports. Zero disables cooldown.");
            AllowInMultiplayer = config.Bind("TeleportMarkers", "AllowInMultiplayer", true,
                "Allow marker commands on remote multiplayer servers.");
            AutoCompleteEnabled = config.Bind("TeleportMarkers", "AutoCompleteEnabled", true,
                "Complete marker names with Tab in the normal chat.");
            // Zero meaning unlimited matches NameMatcher.Match, which returns every match when
            // maximum is zero or less.
            AutoCompleteMaxSuggestions = config.Bind("TeleportMarkers", "AutoCompleteMaxSuggestions", 20,
                "Maximum autocomplete results. Zero means unlimited.");
            // NameMatcher admits a fuzzy match only when the scaled edit similarity reaches 0.72.
            AutoCompleteFuzzySearch = config.Bind("TeleportMarkers", "AutoCompleteFuzzySearch", true,
                "Suggest marker names for small typing mistakes.");
            // This setting is in its own "TeleportPlayers" section, so its "Enabled" key does not
            // clash with TeleportMarkers.Enabled. Turning off markers therefore does not turn off
            // player teleports, and the reverse holds too.
            TeleportPlayersEnabled = config.Bind("TeleportPlayers", "Enabled", true,
                "Enable teleporting to other connected players with /tp player playerName.");
        }
    }
}
