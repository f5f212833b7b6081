namespace TorreMex.UnrestrictedMineralPortals.Commands;

/// <summary>
/// None is the default value, so a new TeleportAutoCompleteContext offers no completion.
/// </summary>
internal enum TeleportAutoCompleteMode { None, Teleport, Delete, Player }
