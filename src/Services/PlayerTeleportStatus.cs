/*
 * Outcomes of teleporting to another player: success, or each reason it fails.
 */
namespace TorreMex.UnrestrictedMineralPortals.Services;

internal enum PlayerTeleportStatus { Success, Disconnected, PositionUnavailable, PositionNotShared, DestinationBlocked, Cooldown, InProgress, PlayerUnavailable, Failed }
