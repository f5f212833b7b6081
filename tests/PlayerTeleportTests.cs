/*
 * Tests "/tp player". "#join" adds another player with a name, a position and optional "far" or
 * "private" flags, and "#block" marks a point as occupied. Replies cover ambiguous names,
 * refusals, the cooldown shared with marker teleports, and a ZDO position overriding the map one.
 */
using TorreMex.UnrestrictedMineralPortals.Configuration;
using Xunit;

namespace Tests;

public sealed class PlayerTeleportTests : PluginTest
{
    [Fact]
    public void TeleportsBesideTheFirstFreeSideOfTheTarget()
    {
        var host = Start("[TeleportMarkers]\nCooldownSeconds = 0\n");
        Assert.Equal("There are no other players connected to this world.", host.Run("/tp player alice"));
        host.Run("#join Alice 10 0 10");
        host.Run("#join Alicia 50 0 50 far");
        Assert.Equal("Multiple players were found:\n\n- Alice\n- Alicia\n\nEnter a more specific name or press Tab to autocomplete.", host.Run("/tp player ali"));
        // With Alice at (10, 0, 10), the landing point is 1.75 away on the first free side. The
        // order is +X (11.75), then −X (8.25), then −Z (8.25), then +Z (11.75); each block closes
        // the side used just before.
        foreach (var (block, expected) in new[] { ("", "(11.75, 0.00, 10.00)"), ("11.75 0 10", "(8.25, 0.00, 10.00)"),
            ("8.25 0 10", "(10.00, 0.00, 8.25)"), ("10 0 8.25", "(10.00, 0.00, 11.75)") })
        {
            if (block.Length > 0) host.Run("#block " + block);
            Assert.Equal("Teleported to player \"Alice\".", host.Run("/tp player alice"));
            Assert.Equal("position: " + expected, host.Run("#move"));
        }
        // Blocking +Z closes the last side, so no safe position remains. Alicia can still be
        // reached.
        host.Run("#block 10 0 11.75");
        Assert.Equal("Could not find a safe position near player \"Alice\".", host.Run("/tp player Alice"));
        Assert.Equal("Teleported to player \"Alicia\".", host.Run("/tp player alicia"));
        Assert.Equal("position: (51.75, 0.00, 50.00)", host.Run("#move"));
    }

    [Fact]
    public void RefusalsGetTheirOwnReplies()
    {
        var host = Start();
        host.Run("#join Bob 5 0 5 far private");
        host.Run("#join Twin 1 0 1");
        host.Run("#join Twin 2 0 2");
        // A NaN coordinate counts as a position not yet known.
        host.Run("#join Gap NaN 0 0 far");
        Assert.Equal("Player \"Bob\" is not sharing their position.", host.Run("/tp player bob"));
        Assert.Equal("Multiple players named \"twin\" are connected. The destination could not be determined safely.", host.Run("/tp player twin"));
        Assert.Equal("The position of player \"Gap\" is not available yet. Try again in a few seconds.", host.Run("/tp player gap"));
        // "TORRE" matches the local player regardless of case.
        Assert.Equal("You cannot teleport to yourself.", host.Run("/tp player TORRE"));
        Assert.Equal("Enter the player's name.\n\n/tp player playerName", host.Run("/tp player"));
        Assert.StartsWith("Player \"carl\" was not found in this world.", host.Run("/tp player carl"));
        TeleportMarkerConfig.TeleportPlayersEnabled.Value = false;
        Assert.Equal("Teleporting to players is disabled.", host.Run("/tp player bob"));
    }

    [Fact]
    public void SharesTheCooldownWithMarkerTeleports()
    {
        var host = Start();
        host.Run("/tp create home");
        host.Run("#join Alice 10 0 10");
        Assert.Equal("Teleported to \"home\".", host.Run("/tp home"));
        // The marker teleport just used starts the cooldown that blocks this player teleport.
        Assert.Matches("^Wait [1-3] seconds before using another teleport.$", host.Run("/tp player alice"));
    }

    [Fact]
    public void AZdoPositionIsPreferredToTheMapPosition()
    {
        var host = Start("[TeleportMarkers]\nCooldownSeconds = 0\n");
        host.Run("#join Far 30 0 30 far");
        ZDOMan.instance = new ZDOMan();
        // The player's map position is (30, 0, 30), but the landing point sits beside the ZDO's
        // (20, 0, 20). The finally clears ZDOMan.instance for other tests.
        ZDOMan.instance.m_objectsByID[new ZDOID(2, 2)] = new ZDO { m_position = new(20f, 0f, 20f) };
        try
        {
            host.Run("/tp player far");
            Assert.Equal("position: (21.75, 0.00, 20.00)", host.Run("#move"));
        }
        finally { ZDOMan.instance = null; }
    }
}
