/*
 * Manages named teleport markers per player and per world, built on TeleportMarkerRepository.
 * Create and Delete run their checks and changes inside MutateAndSave, so they happen under the
 * repository lock and are saved in the same step, while queries use Read. Names are compared after
 * TeleportMarkerMatcher.Normalize using ordinal equality, so duplicate checks and lookups follow
 * the same rule. Revision increases only when a change was made and saved, so it counts saved
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorreMex.UnrestrictedMineralPortals.Models;
using TorreMex.UnrestrictedMineralPortals.Persistence;

namespace TorreMex.UnrestrictedMineralPortals.Services;

internal sealed class TeleportMarkerService
{
    private readonly TeleportMarkerRepository _repository;

    internal TeleportMarkerService(TeleportMarkerRepository repository) => _repository = repository;
    internal int Revision { get; private set; }

    /// <summary>
    /// A maximum of zero or less means no limit. Duplicates are checked before the limit, so a
    /// duplicate name in a full world reports Duplicate. A rejected add skips the save while
    /// MutateAndSave still succeeds, which keeps that status; blocked or failed writes become
    /// StorageError.
    /// </summary>
    internal MarkerOperationResult Create(TeleportMarker marker, int maximum)
    {
        var status = MarkerOperationStatus.Success;
        var ok = _repository.MutateAndSave(database =>
        {
            // Passing create = true adds missing player and world entries, which is safe because
            // the new empty world always accepts the marker.
            var current = GetWorld(database, marker.PlayerId, marker.WorldId, true);
            if (current!.Markers.Any(x => NamesEqual(x.Name, marker.Name))) { status = MarkerOperationStatus.Duplicate; return false; }
            if (maximum > 0 && current.Markers.Count >= maximum) { status = MarkerOperationStatus.LimitReached; return false; }
            current.Markers.Add(marker); return true;
        }, out var error);
        if (ok && status == MarkerOperationStatus.Success) Revision++; return new MarkerOperationResult { Status = ok ? status : MarkerOperationStatus.StorageError, Error = error };
    }

    /// <summary>
    /// The status stays NotFound when the player, world or name is missing, and nothing is saved in
    /// that case.
    /// </summary>
    internal MarkerOperationResult Delete(string playerId, string worldId, string name)
    {
        var status = MarkerOperationStatus.NotFound;
        var ok = _repository.MutateAndSave(database =>
        {
            var current = GetWorld(database, playerId, worldId, false);
            var marker = current?.Markers.FirstOrDefault(x => NamesEqual(x.Name, name));
            if (marker == null) return false; current!.Markers.Remove(marker); status = MarkerOperationStatus.Success; return true;
        }, out var error);
        if (ok && status == MarkerOperationStatus.Success) Revision++; return new MarkerOperationResult { Status = ok ? status : MarkerOperationStatus.StorageError, Error = error };
    }

    internal TeleportMarker? Find(string playerId, string worldId, string name) => _repository.Read(database => GetWorld(database, playerId, worldId, false)?.Markers.FirstOrDefault(x => NamesEqual(x.Name, name)));
    /// <summary>
    /// Searches every other world of the same player and returns the first match in dictionary
    /// order.
    /// </summary>
    internal TeleportMarker? FindInOtherWorld(string playerId, string worldId, string name) => _repository.Read(database => database.Players.TryGetValue(playerId, out var player) ? player.Worlds.Where(x => x.Key != worldId).SelectMany(x => x.Value.Markers).FirstOrDefault(x => NamesEqual(x.Name, name)) : null);
    /// <summary>
    /// Returns a new list sorted case-insensitively in the current culture. It is empty when the
    /// player or world is missing.
    /// </summary>
    internal List<TeleportMarker> List(string playerId, string worldId) => _repository.Read(database => (GetWorld(database, playerId, worldId, false)?.Markers ?? new()).OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase).ToList());
    internal int CountOtherWorlds(string playerId, string worldId) => _repository.Read(database => database.Players.TryGetValue(playerId, out var player) ? player.Worlds.Where(x => x.Key != worldId).Sum(x => x.Value.Markers.Count) : 0);
    /// <summary>
    /// Only trims the name; equality checks apply TeleportMarkerMatcher.Normalize separately.
    /// </summary>
    internal static string NormalizeName(string name) => name.Trim();
    private static bool NamesEqual(string left, string right) => string.Equals(Commands.TeleportMarkerMatcher.Normalize(left), Commands.TeleportMarkerMatcher.Normalize(right), StringComparison.Ordinal);
    /// <summary>
    /// With create = false, returns null when either the player or the world is missing. With
    /// create = true, it builds whichever entries are absent.
    /// </summary>
    private static WorldTeleportMarkers? GetWorld(TeleportMarkerDatabase database, string playerId, string worldId, bool create)
    {
        if (!database.Players.TryGetValue(playerId, out var player)) { if (!create) return null; player = new PlayerTeleportMarkers(); database.Players[playerId] = player; }
        if (!player.Worlds.TryGetValue(worldId, out var world) && create) { world = new WorldTeleportMarkers(); player.Worlds[worldId] = world; } return world;
    }
}
