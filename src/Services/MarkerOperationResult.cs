/*
 * Result of a marker operation: a status plus an optional error message.
 */
namespace TorreMex.UnrestrictedMineralPortals.Services
{
    internal sealed class MarkerOperationResult { internal MarkerOperationStatus Status { get; set; } internal string? Error { get; set; } }
}
