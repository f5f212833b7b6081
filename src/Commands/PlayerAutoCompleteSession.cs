/*
 * Mutable state for a player-name autocomplete session: a suggestion list, an index, the fixed
 * text before the name, the last completed text, and the world id and connection signature it
 * belongs to.
 */
using System.Collections.Generic;
using TorreMex.UnrestrictedMineralPortals.Models;

namespace TorreMex.UnrestrictedMineralPortals.Commands
{
    internal sealed class PlayerAutoCompleteSession
    {
        internal int Index { get; set; }
        internal string Prefix { get; set; } = string.Empty;
        internal List<ConnectedPlayerInfo> Suggestions { get; set; } = new List<ConnectedPlayerInfo>();
        internal string CompletedText { get; set; } = string.Empty;
        internal string WorldId { get; set; } = string.Empty;
        internal string ConnectionSignature { get; set; } = string.Empty;
    }
}
