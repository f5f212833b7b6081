/*
 * Recognizes console input that starts with tp, allowing leading whitespace and one slash, and
 * splits the rest into an operation and a name. The keywords create, delete, list, help and player
 * are matched without regard to case. Anything else after tp is taken whole as a marker name to
 * teleport to. IsReservedName keeps markers from being named after these keywords.
 */
using System;

namespace TorreMex.UnrestrictedMineralPortals.Commands;

internal static class TeleportCommandParser
{
    /// <summary>
    /// True for tp alone or tp followed by whitespace, in any case: '/TP home' passes, while 'tpx'
    /// and '//tp' do not.
    /// </summary>
    internal static bool HasExactPrefix(string? input)
    {
        if (string.IsNullOrWhiteSpace(input)) return false;
        var trimmed = input!.TrimStart();
        if (trimmed.StartsWith("/", StringComparison.Ordinal)) trimmed = trimmed.Substring(1);
        return trimmed.Equals("tp", StringComparison.OrdinalIgnoreCase) ||
               (trimmed.Length > 2 && trimmed.StartsWith("tp", StringComparison.OrdinalIgnoreCase) && char.IsWhiteSpace(trimmed[2]));
    }

    internal static TeleportCommandResult Parse(string? input)
    {
        if (!HasExactPrefix(input)) return Invalid();
        var text = input!.TrimStart();
        // Indexing is safe because HasExactPrefix ensured at least 'tp' remains; only one slash is
        // stripped, as there.
        if (text[0] == '/') text = text.Substring(1);
        var arguments = text.Length == 2 ? string.Empty : text.Substring(2).Trim();
        // A bare 'tp' is invalid rather than a help request.
        if (arguments.Length == 0) return Invalid();

        // create and delete need a name, so 'tp create' alone is invalid.
        if (TryOperation(arguments, "create", out var value))
            return value.Length == 0 ? Invalid() : Result(TeleportCommandOperation.Create, value);
        if (TryOperation(arguments, "delete", out value))
            return value.Length == 0 ? Invalid() : Result(TeleportCommandOperation.Delete, value);
        if (arguments.Equals("list", StringComparison.OrdinalIgnoreCase)) return Result(TeleportCommandOperation.List, string.Empty);
        // list and help take no argument, so 'tp list foo' is invalid instead of becoming a
        // teleport to 'list foo'.
        if (TryOperation(arguments, "list", out _)) return Invalid();
        if (arguments.Equals("help", StringComparison.OrdinalIgnoreCase)) return Result(TeleportCommandOperation.Help, string.Empty);
        if (TryOperation(arguments, "help", out _)) return Invalid();
        // The name may be empty here; the handler reports that case.
        if (TryOperation(arguments, "player", out value))
            return Result(TeleportCommandOperation.Player, value);
        // For example, 'tp My Base' yields Teleport with the name 'My Base'.
        return Result(TeleportCommandOperation.Teleport, arguments);
    }

    internal static bool IsReservedName(string name) => name.Equals("create", StringComparison.OrdinalIgnoreCase) ||
        name.Equals("delete", StringComparison.OrdinalIgnoreCase) || name.Equals("list", StringComparison.OrdinalIgnoreCase) ||
        name.Equals("help", StringComparison.OrdinalIgnoreCase) || name.Equals("player", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The keyword must stand alone or be followed by whitespace. The remainder is trimmed, so
    /// 'create   Camp 2 ' gives 'Camp 2'.
    /// </summary>
    private static bool TryOperation(string input, string operation, out string name)
    {
        if (input.Equals(operation, StringComparison.OrdinalIgnoreCase)) { name = string.Empty; return true; }
        if (input.Length > operation.Length && input.StartsWith(operation, StringComparison.OrdinalIgnoreCase) && char.IsWhiteSpace(input[operation.Length]))
        { name = input.Substring(operation.Length).Trim(); return true; }
        name = string.Empty; return false;
    }

    private static TeleportCommandResult Invalid() => Result(TeleportCommandOperation.Invalid, string.Empty);
    private static TeleportCommandResult Result(TeleportCommandOperation operation, string name) => new() { Operation = operation, MarkerName = name };
}

internal sealed class TeleportCommandResult { internal TeleportCommandOperation Operation { get; set; } internal string MarkerName { get; set; } = string.Empty; }
