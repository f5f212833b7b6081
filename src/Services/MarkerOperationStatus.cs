/*
 * Outcomes of a marker operation: success, or the reason it failed.
 */
namespace TorreMex.UnrestrictedMineralPortals.Services;

internal enum MarkerOperationStatus { Success, Duplicate, LimitReached, NotFound, StorageError }
