/*
 * Outcomes of a teleport attempt: success, or the reason it was refused.
 */
namespace TorreMex.UnrestrictedMineralPortals.Services;

internal enum TeleportAttemptStatus { Success, PlayerUnavailable, InProgress, Cooldown, Failed }
