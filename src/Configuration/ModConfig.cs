/*
 * Binds the general settings into the "General" section of the config file. The properties stay
 * null until Bind runs, and LanguageManager.Initialize reads Language.
 */
using BepInEx.Configuration;

namespace TorreMex.UnrestrictedMineralPortals.Configuration
{
    internal static class ModConfig
    {
        internal static ConfigEntry<bool> Enabled { get; private set; }
        internal static ConfigEntry<bool> DebugLogging { get; private set; }
        internal static ConfigEntry<string> Language { get; private set; }

        internal static void Bind(ConfigFile config)
        {
            Enabled = config.Bind("General", "Enabled", true,
                "Allow restricted items through portals.");
            DebugLogging = config.Bind("General", "DebugLogging", false,
                "Enable diagnostic logging.");
            // LanguageCodeNormalizer also accepts aliases such as "english" or "pt_br". Other
            // values cause a warning and game-language detection.
            Language = config.Bind("General", "Language", "auto",
                "Language used by mod messages. Supported values: auto, pt-BR, en.");
        }
    }
}
