/*
 * Runs "/tp" chat commands through a started host and checks the exact replies, the marker JSON
 * file with its .bak and .tmp neighbours, and the log. Lines starting with "#" are host helpers
 * that move the player, switch world or report state. Config text passed to Start sets limits and
 * switches. Some tests also change config values, ZNet flags or the graphics device partway
 * through to alter later replies.
 */
using TorreMex.UnrestrictedMineralPortals.Configuration;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Tests;

public sealed class MarkerCommandTests : PluginTest
{
    [Fact]
    public void CreateStoresPositionUnderPlayerAndWorld()
    {
        var host = Start();
        host.Run("#move 1.5 2 -3");
        // Spaces around the name are trimmed, and coordinates print with two decimals.
        Assert.Equal("Marker \"home\" created successfully.\nPosition: X: 1.50, Y: 2.00, Z: -3.00", host.Run("/tp create  home "));
        host.Run("/tp create work");
        // Markers nest under player id "1001" and world id "1". After the second save the .bak
        // file still holds the earlier content without "work", and no .tmp file is left behind.
        Assert.StartsWith("{\"Players\":{\"1001\":{\"Worlds\":{\"1\":{\"Markers\":[{\"Name\":\"home\",\"PositionX\":1.5,\"PositionY\":2,\"PositionZ\":-3,", File.ReadAllText(MarkerFile));
        Assert.Contains("\"work\"", File.ReadAllText(MarkerFile));
        Assert.DoesNotContain("\"work\"", File.ReadAllText(MarkerFile + ".bak"));
        Assert.False(File.Exists(MarkerFile + ".tmp"));
    }

    [Fact]
    public void CreateRefusesDuplicateReservedNameAndLimit()
    {
        var host = Start("[TeleportMarkers]\nMaxMarkersPerPlayer = 2\n");
        host.Run("/tp create Zé Home");
        // "Zé Home" and "ze  home" count as duplicates, so the comparison ignores case, the accent
        // and the inner spacing. The reply still quotes the name as typed.
        Assert.StartsWith("A marker named \"ze  home\" already exists.", host.Run("/tp create ze  home"));
        Assert.Equal("The name \"Help\" is reserved and cannot be used as a marker.", host.Run("/tp create Help"));
        host.Run("/tp create cave");
        // The limit of 2 is reached by "Zé Home" and "cave" in the same world.
        Assert.Equal("You reached the limit of 2 markers in this world.", host.Run("/tp create mine"));
    }

    [Fact]
    public void TeleportMovesThePlayerOncePerCooldown()
    {
        var host = Start();
        host.Run("#move 4 5 6");
        host.Run("/tp create home");
        host.Run("#move 0 0 0");
        Assert.Equal("Teleported to \"home\".", host.Run("/tp home"));
        Assert.Equal("position: (4.00, 5.00, 6.00)", host.Run("#move"));
        // Marker lookup ignores case. A second teleport inside the cooldown is refused, and the
        // pattern accepts 1 to 3 seconds because the remaining time depends on elapsed time.
        Assert.Matches("^Wait [1-3] seconds before using another teleport.$", host.Run("/tp HOME"));
    }

    [Fact]
    public void TeleportTellsAnotherWorldsMarkerFromAnUnknownOne()
    {
        var host = Start();
        host.Run("/tp create home");
        host.Run("#world 2");
        Assert.Equal("Marker \"home\" belongs to another world and cannot be used here.", host.Run("/tp home"));
        Assert.Equal("Marker \"cave\" was not found.\nUse /tp list to view your markers.", host.Run("/tp cave"));
    }

    [Fact]
    public void ListDeleteHelpAndInvalidLines()
    {
        var host = Start();
        host.Run("#world 2");
        host.Run("/tp create far");
        host.Run("#world 1");
        host.Run("/tp create b");
        host.Run("/tp create A");
        // Only the current world's markers are listed, sorted without regard to case (A before b).
        // Markers in other worlds are only counted at the end.
        Assert.Equal("Your markers: 2\n\n1. A — X: 0.00, Y: 0.00, Z: 0.00\n\n2. b — X: 0.00, Y: 0.00, Z: 0.00\n\n1 marker(s) exist in other worlds.", host.Run("/tp list"));
        Assert.Equal("Marker \"B\" removed successfully.", host.Run("/tp delete B"));
        // Deleting "B" already removed "b", so this second delete finds nothing.
        Assert.StartsWith("Marker \"b\" was not found.", host.Run("/tp delete b"));
        Assert.EndsWith("\n\nTip: press Tab while typing a marker or player name to use autocomplete.", host.Run("/tp help"));
        // With autocomplete off, the Tab tip is dropped and help ends with its last command.
        TeleportMarkerConfig.AutoCompleteEnabled.Value = false;
        Assert.EndsWith("/tp help\nDisplays this command list.", host.Run("/tp help"));
        // A bare "/tp", "create" with no name and "list" with an argument are all rejected.
        foreach (var line in new[] { "/tp", "/tp create", "/tp list x" })
            Assert.Equal("Invalid command. Use /tp help to view the commands.", host.Run(line));
    }

    [Fact]
    public void MarkersSurviveARestart()
    {
        Start().Run("/tp create home");
        var host = Start();
        Assert.Contains("Local teleport markers initialized successfully. 1 marker(s) loaded.", Log);
        Assert.StartsWith("Your markers: 1\n\n1. home", host.Run("/tp list"));
    }

    [Fact]
    public void AnUnreadableFileIsReportedKeptAndNotOverwritten()
    {
        // The unreadable file makes the load fail. Saving is then refused, so the broken content
        // survives the create.
        File.WriteAllText(MarkerFile, "{broken");
        var host = Start();
        Assert.Contains("Failed to read teleport marker data. Existing data will not be overwritten:", Log);
        Assert.Equal("Markers could not be saved. Check LogOutput.log.", host.Run("/tp create home"));
        Assert.Equal("{broken", File.ReadAllText(MarkerFile));
    }

    [Fact]
    public void DisabledMarkersAndRemoteServersAreRefused()
    {
        var host = Start("[TeleportMarkers]\nEnabled = false\nAllowInMultiplayer = false\n");
        Assert.Equal("Teleport markers are disabled.", host.Run("/tp list"));
        TeleportMarkerConfig.Enabled.Value = true;
        // Leaving single-player still works while this process is the server. Once it is not the
        // server, AllowInMultiplayer = false refuses the command.
        ZNet.instance!.m_singlePlayer = false;
        Assert.StartsWith("You do not have any markers yet.", host.Run("/tp list"));
        ZNet.instance.m_isServer = false;
        Assert.Equal("Teleport markers are disabled on this server.", host.Run("/tp list"));
    }

    [Fact]
    public void ADedicatedServerKeepsTheFileAndRegistersNoCommand()
    {
        File.WriteAllText(MarkerFile, "{}");
        // A Null graphics device makes the host act as a dedicated server: no /tp reply, ore still
        // teleportable, and the marker file only warned about and left as written. The finally
        // restores Vulkan for later tests, and parallel test runs are turned off for the assembly.
        SystemInfo.graphicsDeviceType = GraphicsDeviceType.Null;
        try
        {
            var host = Start();
            Assert.Equal(string.Empty, host.Run("/tp list"));
            Assert.Equal("teleportable: True", host.Run("#portal"));
        }
        finally { SystemInfo.graphicsDeviceType = GraphicsDeviceType.Vulkan; }
        Assert.Contains("[Warning:Portal Ores & Teleport Markers] A server-synchronized marker file was found", Log);
        Assert.Contains("Personal teleport markers are not initialized on a dedicated server.", Log);
        Assert.Equal("{}", File.ReadAllText(MarkerFile));
    }
}
