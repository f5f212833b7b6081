/*
 * Filters and orders values by how well their display name matches a typed query, as used for
 * player and marker lookup. Both sides go through Normalize first, and Rank then gives each name a
 * tier: 0 exact, 1 prefix, 2 word prefix, 3 substring, and 4 for a close fuzzy match. Names with
 * no tier are dropped. The rest are ordered by tier, then by descending similarity, then by
 * normalized name in ordinal order. Similarity is a Levenshtein distance scaled by the longer
 * string's length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorreMex.UnrestrictedMineralPortals.Commands
{
    internal static class NameMatcher
    {
        /// <summary>
        /// The name selector is called once per value for each use. A maximum of zero or less
        /// returns every match. With an empty query every name gets tier 1 and similarity 1, so the
        /// result is simply all values sorted by normalized name.
        /// </summary>
        internal static List<T> Match<T>(IEnumerable<T> values, Func<T, string> name, string query, bool fuzzy, int maximum)
        {
            string normalizedQuery = Normalize(query);
            IEnumerable<T> result = values.Select(x => new { Value = x, Name = name(x), Normalized = Normalize(name(x)) })
                .Select(x => { double similarity; return new { x.Value, x.Normalized, Rank = Rank(x.Normalized, normalizedQuery, fuzzy, out similarity), Similarity = similarity }; })
                .Where(x => x.Rank >= 0).OrderBy(x => x.Rank).ThenByDescending(x => x.Similarity).ThenBy(x => x.Normalized, StringComparer.Ordinal).Select(x => x.Value);
            return maximum > 0 ? result.Take(maximum).ToList() : result.ToList();
        }

        /// <summary>
        /// Gives a comparison key that ignores accents, case and spacing. For example, "  Érico
        /// Silva " becomes "erico silva". The result never starts or ends with a space, and inner
        /// whitespace runs become one space.
        /// </summary>
        internal static string Normalize(string value)
        {
            string text = (value ?? string.Empty).Trim().Normalize(NormalizationForm.FormD);
            var result = new StringBuilder(text.Length); bool previousWasSpace = false;
            foreach (char character in text)
            {
                // FormD splits "É" into "E" plus a combining accent, so skipping non-spacing marks
                // removes the accent.
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(character) == System.Globalization.UnicodeCategory.NonSpacingMark) continue;
                // A whitespace run is only remembered here and becomes one space before the next
                // kept character. If nothing has been kept yet, no space is recorded, which drops
                // leading space.
                if (char.IsWhiteSpace(character)) { previousWasSpace = result.Length > 0; continue; }
                if (previousWasSpace) { result.Append(' '); previousWasSpace = false; }
                result.Append(char.ToLowerInvariant(character));
            }
            return result.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Both arguments are expected to be normalized already. Similarity is left at 1 for every
        /// non-fuzzy tier, so ties within those tiers fall back to name order.
        /// </summary>
        private static int Rank(string name, string query, bool fuzzy, out double similarity)
        {
            similarity = 1d;
            if (query.Length == 0) return 1;
            if (name == query) return 0;
            if (name.StartsWith(query, StringComparison.Ordinal)) return 1;
            // Splitting on a single space is enough because Normalize has collapsed all whitespace
            // to single spaces.
            if (name.Split(' ').Any(word => word.StartsWith(query, StringComparison.Ordinal))) return 2;
            if (name.Contains(query)) return 3;
            if (!fuzzy) return -1;
            similarity = Similarity(name, query);
            // Example: name "ferro" and query "fero" fail every earlier test. Their edit distance
            // is 1 and the longer length is 5, so similarity is 1 - 1/5 = 0.8, which is at least
            // 0.72 and gives tier 4.
            return similarity >= 0.72 ? 4 : -1;
        }

        /// <summary>
        /// Returns 1 for identical strings and lower values as the edits grow. It returns 0 if
        /// either string is empty.
        /// </summary>
        private static double Similarity(string left, string right)
        {
            if (left.Length == 0 || right.Length == 0) return 0d;
            // Only two rows of the edit-distance table are kept; row 0 is the distance from an
            // empty left prefix, which is the column index.
            int[] previous = new int[right.Length + 1], current = new int[right.Length + 1];
            for (int column = 0; column <= right.Length; column++) previous[column] = column;
            for (int row = 1; row <= left.Length; row++)
            {
                current[0] = row;
                for (int column = 1; column <= right.Length; column++)
                    current[column] = Math.Min(Math.Min(current[column - 1] + 1, previous[column] + 1), previous[column - 1] + (left[row - 1] == right[column - 1] ? 0 : 1));
                // After the swap, previous holds the row just computed, which is why the final
                // distance is read from previous.
                int[] swap = previous; previous = current; current = swap;
            }
            return 1d - previous[right.Length] / (double)Math.Max(left.Length, right.Length);
        }
    }
}
