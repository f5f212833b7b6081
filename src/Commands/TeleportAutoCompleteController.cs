/*
 * Cycles tab-completion suggestions for the teleport command. Depending on what the context parser
 * reports for the text, the suggestions are either saved marker names or the names of other
 * connected players. The first call for a given text builds a suggestion list and stores it in a
 * session. A later call whose input is exactly the text this controller last produced steps
 * forward or backward through that list instead of matching again. A session is dropped when the
 * caret leaves the end of the text, an identity or the marker revision changes, or the set of
 * connected players changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorreMex.UnrestrictedMineralPortals;
using TorreMex.UnrestrictedMineralPortals.Configuration;
using TorreMex.UnrestrictedMineralPortals.Models;
using TorreMex.UnrestrictedMineralPortals.Services;

namespace TorreMex.UnrestrictedMineralPortals.Commands;

internal sealed class TeleportAutoCompleteController
{
    private readonly TeleportMarkerService _markers;
    private readonly ConnectedPlayerService _players;
    /// <summary>
    /// Marker-name cycling state; null when no marker completion is in progress.
    /// </summary>
    private TeleportAutoCompleteSession? _session;
    /// <summary>
    /// Player-name cycling state; cleared whenever a marker completion runs or Cancel is called.
    /// </summary>
    private PlayerAutoCompleteSession? _playerSession;

    internal TeleportAutoCompleteController(TeleportMarkerService markers, ConnectedPlayerService players)
    {
        _markers = markers;
        _players = players;
    }

    /// <summary>
    /// Returns true with completedText set to the new input text when a suggestion applies;
    /// otherwise returns false and completedText stays equal to text.
    /// </summary>
    internal bool TryComplete(string text, int caretPosition, bool reverse, out string completedText)
    {
        completedText = text;
        // Completion works only with the caret at the very end of the text, and it needs both
        // identities so that suggestions are scoped to this player and world. Any failure here
        // also ends the running session.
        if (caretPosition != text.Length ||
            !PlayerIdentityService.TryGet(out var playerId) ||
            !WorldIdentityService.TryGet(out var worldId))
        {
            Cancel("cursor or game context changed");
            return false;
        }

        var context = TeleportAutoCompleteContextParser.Parse(text);
        if (context.Mode == TeleportAutoCompleteMode.Player)
            return TryCompletePlayer(text, worldId, context, reverse, out completedText);
        // Leaving player mode discards the player session, so a later return to it matches from
        // scratch.
        _playerSession = null;
        // Cycling continues only when the input is unchanged since the last completion and the
        // marker list it was built from is still current.
        if (_session != null &&
            _session.CompletedText == text &&
            _session.PlayerId == playerId &&
            _session.WorldId == worldId &&
            _session.MarkerRevision == _markers.Revision)
        {
            // With 3 suggestions, index 2 plus 1 wraps to 0, and index 0 minus 1 wraps to 2.
            _session.Index = Wrap(_session.Index + (reverse ? -1 : 1), _session.Suggestions.Count);
            // Only the query part is replaced; the prefix before it is kept as parsed.
            completedText = _session.Prefix + _session.Suggestions[_session.Index].Name;
            _session.CompletedText = completedText;
            DebugSelection();
            return true;
        }

        // Cancel logs this reason only when a marker session existed.
        Cancel("text, world, player, or marker list changed");
        if (!context.IsEnabled)
            return false;
        // Candidates come only from this player's markers in this world. A negative configured
        // maximum is clamped to zero.
        var suggestions = TeleportMarkerMatcher.Match(_markers.List(playerId, worldId), context.Query,
            TeleportMarkerConfig.AutoCompleteFuzzySearch.Value, Math.Max(0, TeleportMarkerConfig.AutoCompleteMaxSuggestions.Value));
        if (suggestions.Count == 0)
            return false;

        // A reverse request on a fresh match starts from the last suggestion.
        var index = reverse ? suggestions.Count - 1 : 0;
        completedText = context.Prefix + suggestions[index].Name;
        _session = new TeleportAutoCompleteSession
        {
            OriginalQuery = context.Query,
            Prefix = context.Prefix,
            Suggestions = suggestions,
            Index = index,
            CompletedText = completedText,
            PlayerId = playerId,
            WorldId = worldId,
            MarkerRevision = _markers.Revision
        };
        if (ModConfig.DebugLogging.Value)
            Plugin.Log.LogDebug($"Autocomplete session started: query='{context.Query}', suggestions={suggestions.Count} [{string.Join(", ", suggestions.Select(x => x.Name))}].");
        DebugSelection();
        return true;
    }

    internal void Cancel(string reason)
    {
        if (_session != null && ModConfig.DebugLogging.Value)
            Plugin.Log.LogDebug($"Autocomplete session ended: {reason}.");
        _session = null; _playerSession = null;
    }

    private void DebugSelection()
    {
        if (_session != null && ModConfig.DebugLogging.Value)
        {
            var selected = _session.Suggestions[_session.Index];
            Plugin.Log.LogDebug($"Autocomplete selected {_session.Index + 1}/{_session.Suggestions.Count}: {selected.Name}.");
        }
    }

    /// <summary>
    /// The C# % operator keeps the sign of the dividend, so count is added before the second %,
    /// which turns -1 with count 4 into 3. count is nonzero here because sessions are stored only
    /// with at least one suggestion.
    /// </summary>
    private static int Wrap(int value, int count) => (value % count + count) % count;

    /// <summary>
    /// Uses the same cycle-or-rematch scheme as the marker path, but the candidates are the other
    /// connected players and no player identity is checked.
    /// </summary>
    private bool TryCompletePlayer(string text, string worldId, TeleportAutoCompleteContext context, bool reverse, out string completed)
    {
        completed = text;
        var candidates = _players.ListOthers();
        // Any join, leave or rename changes this signature, which forces a rematch.
        var signature = string.Join("|", candidates.Select(x => x.CharacterId + ":" + x.Name));
        if (_playerSession != null && _playerSession.CompletedText == text && _playerSession.WorldId == worldId && _playerSession.ConnectionSignature == signature)
        {
            _playerSession.Index = Wrap(_playerSession.Index + (reverse ? -1 : 1), _playerSession.Suggestions.Count);
            completed = _playerSession.Prefix + _playerSession.Suggestions[_playerSession.Index].Name;
            _playerSession.CompletedText = completed;
            return true;
        }

        _playerSession = null;
        var suggestions = NameMatcher.Match(candidates, x => x.Name, context.Query, TeleportMarkerConfig.AutoCompleteFuzzySearch.Value, Math.Max(0, TeleportMarkerConfig.AutoCompleteMaxSuggestions.Value));
        if (suggestions.Count == 0) return false;
        var index = reverse ? suggestions.Count - 1 : 0;
        completed = context.Prefix + suggestions[index].Name;
        _playerSession = new PlayerAutoCompleteSession { Prefix = context.Prefix, Suggestions = suggestions, Index = index, CompletedText = completed, WorldId = worldId, ConnectionSignature = signature };
        if (ModConfig.DebugLogging.Value) Plugin.Log.LogDebug($"Player autocomplete query='{context.Query}', matches={suggestions.Count}, selected='{suggestions[index].Name}'.");
        return true;
    }
}

/// <summary>
/// Kept between calls so that repeated completions can cycle without matching again.
/// </summary>
internal sealed class TeleportAutoCompleteSession
{
    internal int Index { get; set; }
    /// <summary>
    /// The marker service revision at match time; a different current revision invalidates the
    /// session.
    /// </summary>
    internal int MarkerRevision { get; set; }
    internal string OriginalQuery { get; set; } = string.Empty;
    internal string Prefix { get; set; } = string.Empty;
    internal List<TeleportMarker> Suggestions { get; set; } = [];
    /// <summary>
    /// The text last written to the input; a later call resumes cycling only when its input equals
    /// this exactly.
    /// </summary>
    internal string CompletedText { get; set; } = string.Empty;
    internal string PlayerId { get; set; } = string.Empty;
    internal string WorldId { get; set; } = string.Empty;
}
