/*
 * Resolves a typed player name to one player through looser and looser comparisons: exact ordinal,
 * ordinal ignoring case, equal normalized names, and finally NameMatcher's non-fuzzy ranking. A
 * stage settles the result only when it yields exactly one player; otherwise the next stage runs.
 * The final stage reports Ambiguous with all candidates or NotFound with none.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorreMex.UnrestrictedMineralPortals.Commands
{
    /// <summary>
    /// For Found, Candidates holds just the value; for the other statuses Value keeps its default.
    /// </summary>
    internal sealed class PlayerNameResolution<T>
    {
        internal PlayerNameResolutionStatus Status { get; set; }
        internal T Value { get; set; }
        internal IReadOnlyList<T> Candidates { get; set; } = Array.Empty<T>();
    }

    internal static class PlayerNameResolver
    {
        internal static PlayerNameResolution<T> Resolve<T>(IEnumerable<T> values, Func<T, string> name, string query)
        {
            List<T> players = values.ToList();
            // Two players with the same exact name fall through every stage. Both also rank 0 in
            // the final match, so they end as Ambiguous instead of one being picked.
            List<T> exact = players.Where(player => name(player) == query).ToList();
            if (exact.Count == 1) return Found(exact[0]);
            List<T> caseInsensitive = players.Where(player => name(player).Equals(query, StringComparison.OrdinalIgnoreCase)).ToList();
            if (caseInsensitive.Count == 1) return Found(caseInsensitive[0]);
            string normalized = NameMatcher.Normalize(query);
            List<T> normalizedMatches = players
                .Where(player => NameMatcher.Normalize(name(player)) == normalized)
                .ToList();
            if (normalizedMatches.Count == 1)
            {
                return Found(normalizedMatches[0]);
            }

            // Fuzzy matching is off here, so a typo resolves to nobody. A maximum of 0 keeps every
            // candidate for the ambiguity list.
            List<T> candidates = NameMatcher.Match(players, name, query, false, 0);
            return candidates.Count == 1 ? Found(candidates[0]) : new PlayerNameResolution<T> { Status = candidates.Count > 1 ? PlayerNameResolutionStatus.Ambiguous : PlayerNameResolutionStatus.NotFound, Candidates = candidates };
        }

        private static PlayerNameResolution<T> Found<T>(T value)
        {
            return new PlayerNameResolution<T> { Status = PlayerNameResolutionStatus.Found, Value = value, Candidates = new[] { value } };
        }
    }
}
