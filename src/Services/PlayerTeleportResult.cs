/*
 * Teleport outcome, with the remaining seconds carried alongside the status.
 */
namespace TorreMex.UnrestrictedMineralPortals.Services
{
    internal sealed class PlayerTeleportResult
    {
        internal PlayerTeleportStatus Status { get; set; }
        internal int RemainingSeconds { get; set; }
    }
}
