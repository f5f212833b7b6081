/*
 * Locates, by reflection, the game members the mod depends on, so each caller gets null or an
 * exception instead of a hard binding failure. It also builds a console command by choosing
 * whichever ConsoleCommand constructor fits the three known arguments, and reports which members
 * were found.
 */
using System;
using System.Linq;
using System.Reflection;
using HarmonyLib;

namespace TorreMex.UnrestrictedMineralPortals.Utilities
{
    internal static class GameCompatibility
    {
        internal const string TargetType = "Inventory";
        internal const string TargetMethod = "IsTeleportable";

        internal static MethodInfo? FindTargetMethod()
        {
            var type = AccessTools.TypeByName(TargetType);
            // Only the parameterless declared overload is accepted.
            return type is null ? null : AccessTools.DeclaredMethod(type, TargetMethod, Type.EmptyTypes);
        }

        internal static FieldInfo? FindInventoryElementsField() =>
            AccessTools.DeclaredField(typeof(InventoryGrid), "m_elements");

        internal static FieldInfo? FindRestrictionIconField()
        {
            var element = AccessTools.Inner(typeof(InventoryGrid), "Element");
            return element is null ? null : AccessTools.DeclaredField(element, "m_noteleport");
        }

        internal static MethodInfo? FindTooltipMethod()
        {
            var data = AccessTools.Inner(typeof(ItemDrop), "ItemData");
            // Matches only the exact five-parameter static signature, so the tooltip patch is
            // skipped if the signature differs.
            return data is null ? null : AccessTools.DeclaredMethod(
                data, "GetTooltip", new[] { data, typeof(int), typeof(bool), typeof(float), typeof(int) });
        }

        internal static Terminal.ConsoleCommand CreateConsoleCommand(string command, string description, Terminal.ConsoleEvent action)
        {
            // Accepts constructors taking string, string and a parameter the action fits, followed
            // only by optional parameters. The longest one wins. For example, a six-parameter
            // constructor with three optional parameters is preferred over a three-parameter one.
            var constructor = typeof(Terminal.ConsoleCommand).GetConstructors()
                .Where(candidate =>
                {
                    var parameters = candidate.GetParameters();
                    return parameters.Length >= 3
                        && parameters[0].ParameterType == typeof(string)
                        && parameters[1].ParameterType == typeof(string)
                        && parameters[2].ParameterType.IsInstanceOfType(action)
                        && parameters.Skip(3).All(parameter => parameter.IsOptional);
                })
                .OrderByDescending(candidate => candidate.GetParameters().Length)
                .FirstOrDefault();
            if (constructor is null)
                throw new MissingMethodException(typeof(Terminal.ConsoleCommand).FullName, ".ctor(string, string, ConsoleEvent, ...optional)");

            var parameters = constructor.GetParameters();
            var arguments = new object?[parameters.Length];
            arguments[0] = command;
            arguments[1] = description;
            arguments[2] = action;
            // Each optional parameter is filled with its declared default value.
            for (int i = 3; i < parameters.Length; i++)
                arguments[i] = parameters[i].DefaultValue;
            return (Terminal.ConsoleCommand)constructor.Invoke(arguments);
        }

        internal static string CompatibilityReport()
        {
            return "Valheim compatibility report:\n"
                + "- Inventory grid update method: none exists; timed active-grid refresh used\n"
                + $"- Restriction icon member: {FindRestrictionIconField()?.ToString() ?? "not found"}\n"
                + $"- Tooltip method: {FindTooltipMethod()?.ToString() ?? "not found"}";
        }
    }
}
