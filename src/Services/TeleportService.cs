/*
 * Moves a Player and enforces a cooldown keyed by a player id string. The time of the last
 * successful teleport is kept only in memory. Teleport builds a position and rotation from a
 * stored marker's fields and delegates to TeleportTo.
 */
using TorreMex.UnrestrictedMineralPortals.Models;
namespace TorreMex.UnrestrictedMineralPortals.Services; using System; using System.Collections.Generic; using UnityEngine;
internal sealed class TeleportAttemptResult { internal TeleportAttemptStatus Status { get; set; } internal int RemainingSeconds { get; set; } }
internal sealed class TeleportService {
  private readonly Dictionary<string, DateTime> _lastTeleports = new(StringComparer.Ordinal);
  internal TeleportAttemptResult Teleport(Player player, string playerId, TeleportMarker marker, int cooldownSeconds) => TeleportTo(player, playerId, new Vector3(marker.PositionX, marker.PositionY, marker.PositionZ), new Quaternion(marker.RotationX, marker.RotationY, marker.RotationZ, marker.RotationW), cooldownSeconds);
  internal TeleportAttemptResult TeleportTo(Player player, string playerId, Vector3 position, Quaternion rotation, int cooldownSeconds) {
   // The checks run in order: player or game unavailable, teleport already in progress, cooldown,
   // and then the game's own teleport.
   if (player == null || Game.instance == null || ZNet.instance == null || player.IsDead() || Game.instance.WaitingForRespawn()) return Result(TeleportAttemptStatus.PlayerUnavailable);
   if (player.IsTeleporting()) return Result(TeleportAttemptStatus.InProgress);
   // A cooldown of zero or less disables the check. Example: with a cooldown of 30 and a last
   // teleport 12.4 s ago, the remaining time is 17.6, reported as 18. Any positive remainder
   // reports at least 1.
   var now = DateTime.UtcNow; if (cooldownSeconds > 0 && _lastTeleports.TryGetValue(playerId, out var last)) { var remaining = cooldownSeconds - (now - last).TotalSeconds; if (remaining > 0) return new() { Status = TeleportAttemptStatus.Cooldown, RemainingSeconds = Math.Max(1, (int)Math.Ceiling(remaining)) }; }
   if (!player.TeleportTo(position, rotation, true)) return Result(TeleportAttemptStatus.Failed);
   // Only a successful teleport records a timestamp, so failed or blocked attempts never start a
   // cooldown.
   _lastTeleports[playerId] = now; return Result(TeleportAttemptStatus.Success);
  }
  private static TeleportAttemptResult Result(TeleportAttemptStatus status) => new() { Status = status };
}
