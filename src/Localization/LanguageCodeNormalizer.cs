/*
 * Maps free-form language names or codes to "auto", "pt-BR", "en", or an empty string for anything
 * it does not know.
 */
using System;

namespace TorreMex.UnrestrictedMineralPortals.Localization
{
    internal static class LanguageCodeNormalizer
    {
        internal static string Configured(string value)
        {
            // Trimming, replacing underscores with hyphens and lowercasing make "PT_BR" become
            // "pt-br", which then returns "pt-BR".
            string normalized = (value ?? string.Empty).Trim().Replace('_', '-').ToLowerInvariant();
            if (normalized == "auto")
            {
                return "auto";
            }

            if (normalized == "pt" || normalized == "pt-br" || normalized == "portuguese" ||
                normalized == "portuguese-brazil" || normalized == "brazilianportuguese")
            {
                return "pt-BR";
            }

            // Regional English such as "en-US" maps to "en". Something like "fr" gives an empty
            // string.
            return normalized == "en" || normalized == "english" || normalized.StartsWith("en-", StringComparison.Ordinal) ? "en" : string.Empty;
        }

        /// <summary>
        /// Any value not recognized as Portuguese becomes "en". For example, "Portuguese_Brazil"
        /// gives "pt-BR", while "auto" or an empty value gives "en".
        /// </summary>
        internal static string Game(string value)
        {
            return Configured(value) == "pt-BR" ? "pt-BR" : "en";
        }
    }
}
