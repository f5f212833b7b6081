/*
 * An immutable snapshot of a connected player: their ZDOID, character name and platform display
 * name. Name returns the character name.
 */
namespace TorreMex.UnrestrictedMineralPortals.Models;

internal sealed class ConnectedPlayerInfo
{
    internal ConnectedPlayerInfo(ZDOID characterId, string characterName,
        string platformDisplayName)
    {
        CharacterId = characterId;
        CharacterName = characterName;
        PlatformDisplayName = platformDisplayName;
    }

    internal ZDOID CharacterId { get; }

    internal string CharacterName { get; }

    internal string PlatformDisplayName { get; }

    internal string Name => CharacterName;
}
