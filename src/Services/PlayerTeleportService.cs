/*
 * Teleports the local player next to another connected player. Teleport asks
 * ConnectedPlayerService for the target's current state, position and rotation, and turns each
 * unavailable state into its own status. It then picks a collision-free spot beside the target and
 * hands the move to TeleportService, which applies the per-id cooldown. That service's status is
 * mapped back into PlayerTeleportStatus, along with any remaining cooldown seconds.
 */
using TorreMex.UnrestrictedMineralPortals.Configuration; using TorreMex.UnrestrictedMineralPortals.Models; using System.Linq; using UnityEngine; namespace TorreMex.UnrestrictedMineralPortals.Services;
internal sealed class PlayerTeleportService { private readonly ConnectedPlayerService _players; private readonly TeleportService _teleport; internal PlayerTeleportService(ConnectedPlayerService players, TeleportService teleport) { _players = players; _teleport = teleport; }
 /// <summary>
 /// The checks run in this order: disconnected, position unavailable, position not shared, then no
 /// free destination. Only after all of them pass does TeleportService check the cooldown and move
 /// the player.
 /// </summary>
 internal PlayerTeleportResult Teleport(Player local, string playerId, ConnectedPlayerInfo target, int cooldown) { var state = _players.ResolveCurrent(target, out var position, out var rotation, out var source); if (ModConfig.DebugLogging.Value) Plugin.Log.LogDebug($"Resolving player teleport target: requestedName='{target.CharacterName}', matchedCharacterName='{target.CharacterName}', platformDisplayName='{target.PlatformDisplayName}', resolutionState={state}, positionSource={source}, currentPosition={position}."); if (state == ConnectedPlayerService.CurrentState.Disconnected) return Result(PlayerTeleportStatus.Disconnected); if (state == ConnectedPlayerService.CurrentState.PositionUnavailable) return Result(PlayerTeleportStatus.PositionUnavailable); if (state == ConnectedPlayerService.CurrentState.PositionNotShared) return Result(PlayerTeleportStatus.PositionNotShared); if (!TrySafeDestination(local, position, rotation, out var destination)) return Result(PlayerTeleportStatus.DestinationBlocked); var result = _teleport.TeleportTo(local, playerId, destination, rotation, cooldown); if (ModConfig.DebugLogging.Value) Plugin.Log.LogDebug($"Player teleport destination resolved: characterName='{target.CharacterName}', distance={Vector3.Distance(local.transform.position, position):F1}, destination={destination}."); return new PlayerTeleportResult { Status = Map(result.Status), RemainingSeconds = result.RemainingSeconds }; }
 /// <summary>
 /// The target's right and forward directions are flattened onto the horizontal plane. If a
 /// flattened vector's squared length is under 0.01, meaning the target faces nearly straight up or
 /// down, the world axis is used instead.
 /// </summary>
 private static bool TrySafeDestination(Player local, Vector3 target, Quaternion rotation, out Vector3 destination) { var right = rotation * Vector3.right; right.y = 0; if (right.sqrMagnitude < .01f) right = Vector3.right; else right.Normalize(); var forward = rotation * Vector3.forward; forward.y = 0; if (forward.sqrMagnitude < .01f) forward = Vector3.forward; else forward.Normalize();
  // Radius is the collider radius times the larger horizontal scale, with a minimum of 0.3, and
  // height is at least one full diameter. Without a collider, radius 0.45 and height 1.8 give
  // offset max(1.75, 1.575) = 1.75; a radius of 0.6 would give 2.1.
  var capsule = local.GetComponent<CapsuleCollider>(); var radius = capsule == null ? .45f : Mathf.Max(.3f, capsule.radius * Mathf.Max(local.transform.lossyScale.x, local.transform.lossyScale.z)); var height = capsule == null ? 1.8f : Mathf.Max(radius * 2f, capsule.height * local.transform.lossyScale.y); var offset = Mathf.Max(1.75f, radius * 3.5f);
  // Candidates are tried right, left, behind, then in front of the target, and the first free one
  // wins. If none is free, the result is DestinationBlocked.
  foreach (var candidate in new[] { target + right * offset, target - right * offset, target - forward * offset, target + forward * offset }) if (Free(candidate, radius, height, local)) { destination = candidate; return true; } destination = default; return false; }
 /// <summary>
 /// The test capsule runs from radius + 0.05 to height − radius above the point, so its bottom
 /// sphere sits 0.05 above the ground. With radius 0.45 and height 1.8, that is 0.5 to 1.35. It
 /// checks all layers, ignores triggers, and skips the local player's own colliders.
 /// </summary>
 private static bool Free(Vector3 point, float radius, float height, Player local) { var low = point + Vector3.up * (radius + .05f); var high = point + Vector3.up * (height - radius); return !Physics.OverlapCapsule(low, high, radius, ~0, QueryTriggerInteraction.Ignore).Any(x => x != null && !x.transform.IsChildOf(local.transform)); }
 /// <summary>
 /// Every other TeleportAttemptStatus maps to Failed.
 /// </summary>
 private static PlayerTeleportStatus Map(TeleportAttemptStatus status) => status switch { TeleportAttemptStatus.Success => PlayerTeleportStatus.Success, TeleportAttemptStatus.PlayerUnavailable => PlayerTeleportStatus.PlayerUnavailable, TeleportAttemptStatus.InProgress => PlayerTeleportStatus.InProgress, TeleportAttemptStatus.Cooldown => PlayerTeleportStatus.Cooldown, _ => PlayerTeleportStatus.Failed }; private static PlayerTeleportResult Result(PlayerTeleportStatus status) => new() { Status = status };
}
