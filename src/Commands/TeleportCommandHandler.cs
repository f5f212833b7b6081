/*
 * Executes a parsed tp console command for the local player. It first checks configuration and
 * multiplayer rules, then parses the line and resolves the player and world identities. It then
 * dispatches to marker creation, deletion, listing, teleport to a marker, or teleport to another
 * connected player. Marker operations go through the marker service, scoped by player and world.
 * Each outcome status is mapped to a localized reply written back to the terminal. Any exception
 * during handling is logged and answered with the internal error message instead of propagating.
 */
using System;
using TorreMex.UnrestrictedMineralPortals;
using TorreMex.UnrestrictedMineralPortals.Configuration;
using TorreMex.UnrestrictedMineralPortals.Models;
using TorreMex.UnrestrictedMineralPortals.Services;
using UnityEngine;
using System.Linq;

namespace TorreMex.UnrestrictedMineralPortals.Commands;

internal sealed class TeleportCommandHandler
{
    private readonly TeleportMarkerService _markers;
    private readonly TeleportService _teleport;
    private readonly ConnectedPlayerService _connectedPlayers;
    /// <summary>
    /// Built in the constructor, so marker and player teleports share the same TeleportService
    /// instance.
    /// </summary>
    private readonly PlayerTeleportService _playerTeleport;

    internal TeleportCommandHandler(TeleportMarkerService markers, TeleportService teleport, ConnectedPlayerService connectedPlayers)
    { _markers = markers; _teleport = teleport; _connectedPlayers = connectedPlayers; _playerTeleport = new PlayerTeleportService(connectedPlayers, teleport); }

    /// <summary>
    /// The checks run in a fixed order, and each failure replies and stops. Help is answered before
    /// the player context is required, so it works even without a local player.
    /// </summary>
    internal void Handle(Terminal.ConsoleEventArgs args)
    {
        try
        {
            if (!TeleportMarkerConfig.Enabled.Value) { Reply(args, TeleportMessages.Disabled); return; }
            // Blocks only when multiplayer is disallowed, the game is not single-player and
            // GetWorldIfIsHost returns null.
            if (!TeleportMarkerConfig.AllowInMultiplayer.Value && !ZNet.IsSinglePlayer && ZNet.GetWorldIfIsHost() == null)
            { Reply(args, TeleportMessages.MultiplayerDisabled); return; }

            var command = TeleportCommandParser.Parse(args.FullLine);
            if (command.Operation == TeleportCommandOperation.Invalid) { Reply(args, TeleportMessages.Invalid); return; }
            if (command.Operation == TeleportCommandOperation.Help)
            { Reply(args, TeleportMessages.Help(TeleportMarkerConfig.AutoCompleteEnabled.Value)); return; }
            // Past this check a local player, a player id and a world id are all available, which
            // is why player! is used below.
            if (!TryContext(out var player, out var playerId, out var worldId)) { Reply(args, TeleportMessages.PlayerUnavailable); return; }
            if (ModConfig.DebugLogging.Value)
                Plugin.Log.LogDebug($"Teleport marker command identified: operation={command.Operation}, world loaded, player available.");

            switch (command.Operation)
            {
                case TeleportCommandOperation.Create: Create(args, player!, playerId, worldId, command.MarkerName); break;
                case TeleportCommandOperation.Delete: Delete(args, playerId, worldId, command.MarkerName); break;
                case TeleportCommandOperation.List: List(args, playerId, worldId); break;
                case TeleportCommandOperation.Teleport: Teleport(args, player!, playerId, worldId, command.MarkerName); break;
                case TeleportCommandOperation.Player: TeleportPlayer(args, player!, playerId, command.MarkerName); break;
                default: Reply(args, TeleportMessages.Invalid); break;
            }
        }
        catch (Exception exception) { Plugin.Log.LogError($"Teleport marker command failed.\n{exception}"); Reply(args, TeleportMessages.InternalError); }
    }

    /// <summary>
    /// Captures the player's current position and rotation quaternion as a marker for this player
    /// and world. Reserved words are refused because the parser reads, for example, 'tp list' as
    /// the list command, which would leave such a marker unreachable.
    /// </summary>
    private void Create(Terminal.ConsoleEventArgs args, Player player, string playerId, string worldId, string rawName)
    {
        var name = TeleportMarkerService.NormalizeName(rawName);
        if (TeleportCommandParser.IsReservedName(name)) { Reply(args, TeleportMessages.ReservedName(name)); return; }
        var position = player.transform.position;
        var rotation = player.transform.rotation;
        var marker = new TeleportMarker
        {
            Name = name, PlayerId = playerId, WorldId = worldId, CreatedAt = DateTime.UtcNow,
            CreatedAtUnix = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            PositionX = position.x, PositionY = position.y, PositionZ = position.z,
            RotationX = rotation.x, RotationY = rotation.y, RotationZ = rotation.z, RotationW = rotation.w
        };
        // A negative configured limit is clamped to zero, and the same clamped value appears in
        // the limit message.
        var maximum = Math.Max(0, TeleportMarkerConfig.MaxMarkersPerPlayer.Value);
        var result = _markers.Create(marker, maximum);
        switch (result.Status)
        {
            case MarkerOperationStatus.Success: Reply(args, TeleportMessages.Created(marker)); break;
            case MarkerOperationStatus.Duplicate: Reply(args, TeleportMessages.Duplicate(name)); break;
            case MarkerOperationStatus.LimitReached: Reply(args, TeleportMessages.Limit(maximum)); break;
            // Any other status is treated as a failed save, and its error text is logged.
            default: LogSaveError(result.Error); Reply(args, TeleportMessages.SaveError); break;
        }
    }

    private void Delete(Terminal.ConsoleEventArgs args, string playerId, string worldId, string name)
    {
        // Normalized the same way as on creation, so the lookup matches the stored name.
        name = TeleportMarkerService.NormalizeName(name);
        var result = _markers.Delete(playerId, worldId, name);
        if (result.Status == MarkerOperationStatus.Success) Reply(args, TeleportMessages.Removed(name));
        else if (result.Status == MarkerOperationStatus.NotFound) Reply(args, TeleportMessages.NotFound(name));
        else { LogSaveError(result.Error); Reply(args, TeleportMessages.SaveError); }
    }

    private void List(Terminal.ConsoleEventArgs args, string playerId, string worldId)
    {
        var markers = _markers.List(playerId, worldId);
        // With no markers in this world the empty message is shown even if other worlds hold
        // markers. The other-world count appears only alongside a non-empty list.
        Reply(args, markers.Count == 0 ? TeleportMessages.Empty : TeleportMessages.List(markers, _markers.CountOtherWorlds(playerId, worldId)));
    }

    private void Teleport(Terminal.ConsoleEventArgs args, Player player, string playerId, string worldId, string name)
    {
        name = TeleportMarkerService.NormalizeName(name);
        var marker = _markers.Find(playerId, worldId, name);
        // A miss in this world is checked against the player's other worlds, so the reply can say
        // the marker exists elsewhere.
        if (marker == null)
        {
            Reply(args, _markers.FindInOtherWorld(playerId, worldId, name) == null
                ? TeleportMessages.NotFound(name)
                : TeleportMessages.OtherWorld(name));
            return;
        }
        // A negative cooldown setting is clamped to zero before the teleport service applies it.
        var result = _teleport.Teleport(player, playerId, marker, Math.Max(0, TeleportMarkerConfig.CooldownSeconds.Value));
        switch (result.Status)
        {
            case TeleportAttemptStatus.Success: Reply(args, TeleportMessages.Teleported(marker.Name)); break;
            case TeleportAttemptStatus.Cooldown: Reply(args, TeleportMessages.Cooldown(result.RemainingSeconds)); break;
            case TeleportAttemptStatus.InProgress: Reply(args, TeleportMessages.TeleportInProgress); break;
            case TeleportAttemptStatus.PlayerUnavailable: Reply(args, TeleportMessages.PlayerUnavailable); break;
            default: Reply(args, TeleportMessages.InternalError); break;
        }
    }

    /// <summary>
    /// The outputs are set first because the &amp;&amp; chain may skip the TryGet calls, and out
    /// parameters must be assigned on every path.
    /// </summary>
    private static bool TryContext(out Player? player, out string playerId, out string worldId)
    {
        playerId = string.Empty; worldId = string.Empty; player = Player.m_localPlayer;
        return player != null && PlayerIdentityService.TryGet(out playerId) && WorldIdentityService.TryGet(out worldId);
    }

    /// <summary>
    /// Checks run in this order: feature flag, non-empty name, service availability, self-target
    /// (compared after NameMatcher normalization), and at least one other connected player.
    /// </summary>
    private void TeleportPlayer(Terminal.ConsoleEventArgs args, Player local, string playerId, string query)
    {
        query = TeleportMarkerService.NormalizeName(query);
        if (!TeleportMarkerConfig.TeleportPlayersEnabled.Value) { Reply(args, TeleportMessages.Player("teleport.player.feature_disabled")); return; }
        if (query.Length == 0) { Reply(args, TeleportMessages.Player("teleport.player.name_required")); return; }
        if (!_connectedPlayers.IsAvailable) { Reply(args, TeleportMessages.Player("teleport.player.unavailable")); return; }
        if (NameMatcher.Normalize(local.GetPlayerName()) == NameMatcher.Normalize(query)) { Reply(args, TeleportMessages.Player("teleport.player.self")); return; }
        var others = _connectedPlayers.ListOthers();
        if (others.Count == 0) { Reply(args, TeleportMessages.Player("teleport.player.none_connected")); return; }
        var resolution = PlayerNameResolver.Resolve(others, x => x.Name, query);
        if (ModConfig.DebugLogging.Value) Plugin.Log.LogDebug($"Player teleport query='{query}', matches={resolution.Candidates.Count}.");
        if (resolution.Status == PlayerNameResolutionStatus.NotFound) { Reply(args, TeleportMessages.Player("teleport.player.not_found", query)); return; }
        if (resolution.Status == PlayerNameResolutionStatus.Ambiguous)
        {
            // When every candidate's normalized name equals the query, the players cannot be told
            // apart by name, so a duplicate-name message replaces the list of choices.
            if (resolution.Candidates.Count > 1 && resolution.Candidates.All(x => NameMatcher.Normalize(x.Name) == NameMatcher.Normalize(query)))
            { Reply(args, TeleportMessages.Player("teleport.player.duplicate_name", query)); return; }
            var list = string.Join("\n", resolution.Candidates.Select(x => TeleportMessages.Player("teleport.player.multiple_item", x.Name)));
            Reply(args, TeleportMessages.Player("teleport.player.multiple_found", list)); return;
        }
        // Past the NotFound and Ambiguous checks, the resolver's single target is taken from
        // Value.
        var target = resolution.Value!;
        var result = _playerTeleport.Teleport(local, playerId, target, Math.Max(0, TeleportMarkerConfig.CooldownSeconds.Value));
        switch (result.Status)
        {
            case PlayerTeleportStatus.Success: Reply(args, TeleportMessages.Player("teleport.player.success", target.Name)); break;
            case PlayerTeleportStatus.Disconnected: Reply(args, TeleportMessages.Player("teleport.player.disconnected", target.Name)); break;
            case PlayerTeleportStatus.PositionUnavailable: Reply(args, TeleportMessages.Player("teleport.player.position_unavailable", target.Name)); break;
            case PlayerTeleportStatus.PositionNotShared: Reply(args, TeleportMessages.Player("teleport.player.position_not_shared", target.Name)); break;
            case PlayerTeleportStatus.DestinationBlocked: Reply(args, TeleportMessages.Player("teleport.player.destination_blocked", target.Name)); break;
            case PlayerTeleportStatus.Cooldown: Reply(args, TeleportMessages.Cooldown(result.RemainingSeconds)); break;
            case PlayerTeleportStatus.InProgress: Reply(args, TeleportMessages.TeleportInProgress); break;
            case PlayerTeleportStatus.PlayerUnavailable: Reply(args, TeleportMessages.PlayerUnavailable); break;
            default: Reply(args, TeleportMessages.InternalError); break;
        }
    }

    /// <summary>
    /// Writes nothing when the event has no terminal context.
    /// </summary>
    private static void Reply(Terminal.ConsoleEventArgs args, string text) => args.Context?.AddString(text);
    private static void LogSaveError(string? error) => Plugin.Log.LogError($"Failed to save teleport markers: {error}");
}
