/*
 * Chooses the language for mod messages and formats those messages. Initialize runs after
 * ModConfig.Bind and uses an explicit configured language directly. Otherwise it starts in English
 * and tries to read the game's selected language through reflection. Tick retries detection every
 * half second of unscaled time until it succeeds or fails 20 times, about ten seconds, after which
 * English stays selected. All state is static and shared by these methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using HarmonyLib;
using UnityEngine;
using TorreMex.UnrestrictedMineralPortals.Configuration;

namespace TorreMex.UnrestrictedMineralPortals.Localization
{
    internal static class LanguageManager
    {
        /// <summary>
        /// The default "en" lets Get work before Initialize or detection finishes.
        /// </summary>
        private static string _language = "en";
        private static bool _awaitingGameLanguage;
        private static float _nextAttempt;
        private static int _attempts;

        internal static string CurrentLanguage => _language;

        internal static void Initialize()
        {
            // A null config value counts as "auto". ModConfig.Language itself must already be
            // bound.
            string configured = ModConfig.Language.Value?.Trim() ?? "auto";
            string normalized = LanguageCodeNormalizer.Configured(configured);
            if (normalized == "pt-BR" || normalized == "en")
            {
                Select(normalized, false);
                return;
            }

            // The warning is skipped only for "auto". An unknown value such as "fr" is logged
            // before detection starts.
            if (!configured.Equals("auto", StringComparison.OrdinalIgnoreCase))
            {
                Plugin.Log.LogWarning("Unsupported configured language \"" + configured + "\". Using game language detection.");
            }

            _language = "en";
            _awaitingGameLanguage = true;
            TryDetectGameLanguage();
        }

        internal static void Tick()
        {
            // _nextAttempt starts at 0, so the first Tick after Initialize tries at once.
            if (!_awaitingGameLanguage || Time.unscaledTime < _nextAttempt)
            {
                return;
            }

            _nextAttempt = Time.unscaledTime + 0.5f;
            // The attempt counter grows only on failed detections, because the || short-circuits
            // after a success.
            if (TryDetectGameLanguage() || ++_attempts >= 20)
            {
                _awaitingGameLanguage = false;
            }
        }

        internal static string Get(string key, params object[] arguments)
        {
            IReadOnlyDictionary<string, string> catalog = _language == "pt-BR" ? PortugueseBrazilMessages.Values : EnglishMessages.Values;
            // An unknown key returns the key text itself, so a missing entry shows its id instead
            // of failing.
            if (!catalog.TryGetValue(key, out string template))
            {
                template = key;
            }

            // Current-culture formatting means numeric arguments follow the user's culture, such
            // as its decimal separator.
            return arguments.Length > 0 ? string.Format(CultureInfo.CurrentCulture, template, arguments) : template;
        }

        internal static bool HaveLanguageParity()
        {
            // Returns true only when both catalogs have exactly the same key set, ignoring the
            // text of each entry.
            return new HashSet<string>(PortugueseBrazilMessages.Values.Keys).SetEquals(EnglishMessages.Values.Keys);
        }

        private static bool TryDetectGameLanguage()
        {
            try
            {
                // The game's type is looked up by name at runtime, so a missing or renamed type
                // just makes detection return false.
                Type localizationType = AccessTools.TypeByName("Localization");
                if (localizationType == null)
                {
                    return false;
                }

                // The instance is looked up in order: an "instance" property, then an "instance"
                // field, then an "m_instance" field. The first non-null value wins.
                object instance = AccessTools.Property(localizationType, "instance")?.GetValue(null, null) ??
                    AccessTools.Field(localizationType, "instance")?.GetValue(null) ??
                    AccessTools.Field(localizationType, "m_instance")?.GetValue(null);
                System.Reflection.MethodInfo method = AccessTools.Method(localizationType, "GetSelectedLanguage", Type.EmptyTypes);
                if (instance == null || method == null)
                {
                    return false;
                }

                string gameLanguage = method.Invoke(instance, null)?.ToString();
                if (string.IsNullOrWhiteSpace(gameLanguage))
                {
                    return false;
                }

                Select(LanguageCodeNormalizer.Game(gameLanguage), true);
                // Clearing the flag here stops Tick from retrying after detection succeeds.
                _awaitingGameLanguage = false;
                return true;
            }
            catch (Exception exception)
            {
                // Exceptions such as an instance that is not ready count as a failed attempt. They
                // are logged only when debug logging is on.
                if (ModConfig.DebugLogging.Value)
                {
                    Plugin.Log.LogDebug("Game language detection is not ready: " + exception.Message);
                }

                return false;
            }
        }

        private static void Select(string language, bool fromGame)
        {
            _language = language;
            Plugin.Log.LogInfo(fromGame ? "Language selected from game settings: " + language + "." : "Language selected: " + language + ".");
        }
    }
}
