/*
 * Thin wrappers that apply NameMatcher's matching and normalization to markers by their Name.
 */
using System.Collections.Generic;
using TorreMex.UnrestrictedMineralPortals.Models;

namespace TorreMex.UnrestrictedMineralPortals.Commands;

internal static class TeleportMarkerMatcher
{
    internal static List<TeleportMarker> Match(IEnumerable<TeleportMarker> markers, string? query, bool fuzzy, int maximum) =>
        NameMatcher.Match(markers, x => x.Name, query, fuzzy, maximum);
    internal static string Normalize(string? value) => NameMatcher.Normalize(value);
}
