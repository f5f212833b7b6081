/*
 * Parser output: the completion mode (None disables completion), the text kept before the token,
 * and the partial token.
 */
namespace TorreMex.UnrestrictedMineralPortals.Commands
{
    internal sealed class TeleportAutoCompleteContext
    {
        internal TeleportAutoCompleteMode Mode { get; set; }
        internal string Prefix { get; set; } = string.Empty;
        internal string Query { get; set; } = string.Empty;
        internal bool IsEnabled => Mode != TeleportAutoCompleteMode.None;
    }
}
