/*
 * Checks that ore passes portals without the no-teleport icon or tooltip line while the host runs.
 * Also checks that Enabled = false keeps the game's rules, and that disposing the host removes
 * only its own Harmony patches, leaving another instance's GetTooltip postfix in place.
 */
using HarmonyLib;
using Xunit;

namespace Tests;

public sealed class PortalTests : PluginTest
{
    /// <summary>
    /// The game itself marks this item as not teleportable.
    /// </summary>
    private static readonly ItemDrop.ItemData Ore = new() { m_description = "ore", m_teleportable = false };

    [Fact]
    public void OreGoesThroughPortalsWithoutIconOrTooltipLineUntilThePluginIsDestroyed()
    {
        var host = Start();
        Assert.Equal("teleportable: True", host.Run("#portal"));
        Assert.Equal("no-teleport icons shown: 0", host.Run("#inventory"));
        Assert.Equal("$item_copperore_description\n$item_weight: <color=orange>10.0</color>", host.Run("#tooltip"));
        var other = new Harmony("tests.other");
        other.Patch(AccessTools.DeclaredMethod(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetTooltip)),
            postfix: new HarmonyMethod(typeof(PortalTests), nameof(MarkTooltip)));
        try
        {
            // After disposal the game's restriction and no-teleport line return. The trailing "
            // [other]" shows the other Harmony postfix still runs.
            host.Dispose();
            var inventory = new Inventory();
            inventory.m_inventory.Add(Ore);
            Assert.False(inventory.IsTeleportable());
            Assert.Equal("ore\n<color=orange>$item_noteleport</color>\n$item_weight: <color=orange>1.0</color> [other]",
                ItemDrop.ItemData.GetTooltip(Ore, 1, false, 0f, -1));
        }
        finally { other.UnpatchAll(other.Id); }
    }

    [Fact]
    public void DisabledKeepsTheGamesRestriction()
    {
        // Turning the plug-in off leaves the restriction, the icon and the tooltip line in place.
        var host = Start("[General]\nEnabled = false\n");
        Assert.Equal("teleportable: False", host.Run("#portal"));
        Assert.Equal("no-teleport icons shown: 1", host.Run("#inventory"));
        Assert.Contains("\n<color=orange>$item_noteleport</color>\n", host.Run("#tooltip"));
    }

    private static void MarkTooltip(ref string __result) => __result += " [other]";
}
