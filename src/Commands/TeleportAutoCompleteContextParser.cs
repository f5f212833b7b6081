/*
 * Classifies chat text that starts with a "/tp" command for autocomplete. Case is ignored, and the
 * command must be the whole text or be followed by whitespace. The create, list and help
 * operations disable completion. The player and delete operations complete the token after them,
 * in Player or Delete mode. Any other text is treated as a marker name in Teleport mode. Prefix is
 * the text before the query and gets a trailing space when the query is empty.
 */
using System;

namespace TorreMex.UnrestrictedMineralPortals.Commands
{
    internal static class TeleportAutoCompleteContextParser
    {
        internal static TeleportAutoCompleteContext Parse(string text)
        {
            // "/TP x" qualifies, while "/tpx" or "/t" return None.
            if (string.IsNullOrEmpty(text) || text.Length < 3 || text[0] != '/' || !text.Substring(1, 2).Equals("tp", StringComparison.OrdinalIgnoreCase) ||
                (text.Length > 3 && !char.IsWhiteSpace(text[3])))
            {
                return None();
            }

            int tokenStart = 3;
            while (tokenStart < text.Length && char.IsWhiteSpace(text[tokenStart])) tokenStart++;
            // Example: "/tp" alone gives Teleport mode, prefix "/tp " and an empty query.
            if (tokenStart >= text.Length)
            {
                return Enabled(TeleportAutoCompleteMode.Teleport, EnsureTrailingSpace(text), string.Empty);
            }

            string arguments = text.Substring(tokenStart);
            int afterOperation;
            // A name for a new marker is being typed, so there is nothing existing to complete.
            if (StartsOperation(arguments, "create", out afterOperation)) return None();
            if (StartsOperation(arguments, "list", out afterOperation) || StartsOperation(arguments, "help", out afterOperation)) return None();
            if (StartsOperation(arguments, "player", out afterOperation))
            {
                int playerStart = tokenStart + afterOperation;
                while (playerStart < text.Length && char.IsWhiteSpace(text[playerStart])) playerStart++;
                // Example: for "/tp player  Jo", playerStart skips both spaces to index 12, giving
                // prefix "/tp player  " and query "Jo". For "/tp player", playerStart equals the
                // length, giving prefix "/tp player " and an empty query.
                string playerPrefix = playerStart < text.Length ? text.Substring(0, playerStart) : EnsureTrailingSpace(text);
                return Enabled(TeleportAutoCompleteMode.Player, playerPrefix, playerStart < text.Length ? text.Substring(playerStart) : string.Empty);
            }

            if (StartsOperation(arguments, "delete", out afterOperation))
            {
                int deleteStart = tokenStart + afterOperation;
                while (deleteStart < text.Length && char.IsWhiteSpace(text[deleteStart])) deleteStart++;
                string deletePrefix = deleteStart < text.Length ? text.Substring(0, deleteStart) : EnsureTrailingSpace(text);
                return Enabled(TeleportAutoCompleteMode.Delete, deletePrefix, deleteStart < text.Length ? text.Substring(deleteStart) : string.Empty);
            }

            // The query keeps inner spaces: "/tp my base" gives query "my base". "/tp players"
            // also lands here, because "player" must be followed by whitespace.
            return Enabled(TeleportAutoCompleteMode.Teleport, text.Substring(0, tokenStart), arguments);
        }

        /// <summary>
        /// Matches only a whole word at the start of text, ignoring case. afterOperation is set to
        /// the operation length even when the result is false.
        /// </summary>
        private static bool StartsOperation(string text, string operation, out int afterOperation)
        {
            afterOperation = operation.Length;
            return text.Equals(operation, StringComparison.OrdinalIgnoreCase) ||
                text.Length > operation.Length && text.StartsWith(operation, StringComparison.OrdinalIgnoreCase) && char.IsWhiteSpace(text[operation.Length]);
        }

        private static string EnsureTrailingSpace(string text)
        {
            // An empty text gets a single space.
            return text.Length > 0 && char.IsWhiteSpace(text[text.Length - 1]) ? text : text + " ";
        }

        private static TeleportAutoCompleteContext None()
        {
            return new TeleportAutoCompleteContext();
        }

        private static TeleportAutoCompleteContext Enabled(TeleportAutoCompleteMode mode, string prefix, string query)
        {
            return new TeleportAutoCompleteContext { Mode = mode, Prefix = prefix, Query = query };
        }
    }
}
