/*
 * The three results of a player-name lookup: one match, several, or none.
 */
namespace TorreMex.UnrestrictedMineralPortals.Commands;

internal enum PlayerNameResolutionStatus { Found, Ambiguous, NotFound }
