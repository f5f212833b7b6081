/*
 * The action a parsed /tp line asks for; Invalid when nothing fits.
 */
namespace TorreMex.UnrestrictedMineralPortals.Commands;

internal enum TeleportCommandOperation { Invalid, Create, Delete, List, Teleport, Player, Help }
