/*
 * Drives Tab completion in the chat through the example host. Each test starts a host holding the
 * markers home, homestead and Hollow, types a line with #tab and reads the input field back.
 * Together the tests cover cycling through matches, which /tp arguments complete, what resets a
 * search, and the completion settings.
 */
using TorreMex.UnrestrictedMineralPortals.Configuration;
using UnityEngine;
using Xunit;

namespace Tests;

public sealed class AutoCompleteTests : PluginTest
{
    private Example.Host StartWithMarkers(string config = "")
    {
        var host = Start(config);
        foreach (var name in new[] { "home", "homestead", "Hollow" }) host.Run("/tp create " + name);
        return host;
    }

    [Fact]
    public void TabStepsThroughMarkersAndShiftTabBack()
    {
        var host = StartWithMarkers();
        // The first Tab takes the first of the three matches; each further Tab moves on, wrapping
        // from homestead back to Hollow.
        Assert.Equal("input: /tp Hollow", host.Run("#tab /tp ho"));
        Assert.Equal("input: /tp home", host.Run("#tab"));
        Assert.Equal("input: /tp homestead", host.Run("#tab"));
        Assert.Equal("input: /tp Hollow", host.Run("#tab"));
        Assert.Equal("input: /tp homestead", host.Run("#shift-tab"));
        // A query one letter off still reaches homestead.
        Assert.Equal("input: /tp homestead", host.Run("#tab /tp homesteax"));
    }

    [Fact]
    public void DeleteAndPlayerArgumentsCompleteOthersAreLeftToTheGame()
    {
        var host = StartWithMarkers();
        host.Run("#join Alice 10 0 10");
        Assert.Equal("input: /tp delete homestead", host.Run("#tab /tp delete homes"));
        Assert.Equal("input: /tp player Alice", host.Run("#tab /tp player a"));
        Assert.Equal("input: /tp create h", host.Run("#tab /tp create h"));
        Assert.Equal("input: hello h", host.Run("#tab hello h"));
    }

    [Theory]
    [InlineData("send")]
    [InlineData("hide")]
    [InlineData("focus")]
    [InlineData("world")]
    public void EachCauseStartsAFreshSearch(string cause)
    {
        var host = StartWithMarkers();
        host.Run("#tab /tp ho");
        host.Run("#tab");
        switch (cause)
        {
            case "send": host.Run(string.Empty); break;
            case "hide": Chat.instance!.Hide(); break;
            case "focus": Chat.instance!.m_input.DeactivateInputField(); MonoBehaviour.RunFrame(); break;
            case "world": host.Run("#world 2"); break;
        }
        // A continued cycle would move on to homestead; a fresh search on "home" puts the exact
        // match first.
        Assert.Equal("input: /tp home", host.Run(cause == "send" ? "#tab /tp home" : "#tab"));
    }

    [Fact]
    public void SettingsTurnCompletionOffAndCapTheList()
    {
        // With the cap at 1 only Hollow is offered, so a second Tab stays on it.
        var host = StartWithMarkers("[TeleportMarkers]\nAutoCompleteMaxSuggestions = 1\n");
        Assert.Equal("input: /tp Hollow", host.Run("#tab /tp ho"));
        Assert.Equal("input: /tp Hollow", host.Run("#tab"));
        // Set on the bound entry directly; the next Tab already follows it.
        TeleportMarkerConfig.AutoCompleteEnabled.Value = false;
        Assert.Equal("input: /tp ho", host.Run("#tab /tp ho"));
    }
}
