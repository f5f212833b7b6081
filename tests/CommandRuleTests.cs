/*
 * Checks the plug-in's rules beneath the chat. The /tp parser, the completion-context split, name
 * ranking and player-name resolution are called directly with data tables of edge input: extra
 * spaces, mixed case, accents and near-miss command words. Marker completion, a vanished player
 * and teleport refusals run after Start, against the services or a host.
 */
using TorreMex.UnrestrictedMineralPortals.Commands;
using TorreMex.UnrestrictedMineralPortals.Models;
using TorreMex.UnrestrictedMineralPortals.Persistence;
using TorreMex.UnrestrictedMineralPortals.Services;
using Xunit;

namespace Tests;

public sealed class CommandRuleTests : PluginTest
{
    /// <summary>
    /// Command words are matched whole and regardless of case, and the slash may be left off.
    /// "created" is a marker to teleport to, "/tpx" is no command, help with an argument is
    /// Invalid, and player with no name still parses as Player.
    /// </summary>
    [Theory]
    [InlineData("/tp create  My Home ", "Create", "My Home")]
    [InlineData("TP delete x", "Delete", "x")]
    [InlineData("  /tp LIST", "List", "")]
    [InlineData("/tp help me", "Invalid", "")]
    [InlineData("/tp player", "Player", "")]
    [InlineData("/tp created", "Teleport", "created")]
    [InlineData("/tpx home", "Invalid", "")]
    [InlineData("/tp ", "Invalid", "")]
    public void TheParserMapsLinesToOperations(string line, string operation, string name)
    {
        var result = TeleportCommandParser.Parse(line);
        Assert.Equal((operation, name), (result.Operation.ToString(), result.MarkerName));
    }

    /// <summary>
    /// Prefix keeps the user's own spacing and case, so completion rewrites only the query; a bare
    /// "/tp" gets a space added, and list or an unknown command offers nothing.
    /// </summary>
    [Theory]
    [InlineData("/tp", "Teleport", "/tp ", "")]
    [InlineData("/tp del", "Teleport", "/tp ", "del")]
    [InlineData("/tp delete  ho me", "Delete", "/tp delete  ", "ho me")]
    [InlineData("/TP player", "Player", "/TP player ", "")]
    [InlineData("/tp players", "Teleport", "/tp ", "players")]
    [InlineData("/tp list", "None", "", "")]
    [InlineData("/tpx", "None", "", "")]
    public void TheCompletionContextSplitsPrefixAndQuery(string text, string mode, string prefix, string query)
    {
        var context = TeleportAutoCompleteContextParser.Parse(text);
        Assert.Equal((mode, prefix, query), (context.Mode.ToString(), context.Prefix, context.Query));
    }

    [Fact]
    public void NamesRankExactPrefixWordSubstringThenFuzzy()
    {
        string[] names = ["caza", "xyz", "acasa", "zz casa", "casarão", "Casa"];
        // The ranking traced: exact "Casa", prefix "casarão", word start "zz casa", substring
        // "acasa", near-miss "caza", while "xyz" drops. The query is trimmed and case is ignored.
        // The last call finds "casarão" from "casarao" with the third argument false, so accents
        // are folded before matching.
        Assert.Equal(["Casa", "casarão", "zz casa", "acasa", "caza"], NameMatcher.Match(names, x => x, " CASA ", true, 0));
        Assert.Equal(["Casa", "casarão"], NameMatcher.Match(names, x => x, "casa", false, 2));
        Assert.Equal(["casarão"], NameMatcher.Match(names, x => x, "casarao", false, 0));
    }

    [Theory]
    [InlineData("ana", "Found", "ana")]
    [InlineData("ANABEL", "Found", "Anabel")]
    [InlineData("zé", "Found", "Ze")]
    [InlineData("Anab", "Found", "Anabel")]
    [InlineData("an", "Ambiguous", "Ana,ana,Anabel")]
    [InlineData("bob", "NotFound", "")]
    public void PlayerNamesResolveFromStrictToLoose(string query, string status, string candidates)
    {
        // An exact-case match wins first ("ana" over "Ana"). Then comes a case-insensitive whole
        // name ("ANABEL"), accent folding ("zé" to "Ze") and a unique prefix ("Anab"). "an"
        // prefixes three names and returns all of them as Ambiguous.
        var resolution = PlayerNameResolver.Resolve(["Ana", "ana", "Anabel", "Ze"], x => x, query);
        Assert.Equal((status, candidates), (resolution.Status.ToString(), string.Join(",", resolution.Candidates)));
    }

    [Fact]
    public void ANewMarkerStartsAFreshCompletion()
    {
        Start();
        var markers = new TeleportMarkerService(new TeleportMarkerRepository(MarkerFile));
        var controller = new TeleportAutoCompleteController(markers, new ConnectedPlayerService());
        markers.Create(new TeleportMarker { Name = "home", PlayerId = "1001", WorldId = "1" }, 0);
        markers.Create(new TeleportMarker { Name = "homestead", PlayerId = "1001", WorldId = "1" }, 0);
        // Caret 5 is the end of "/tp h".
        Assert.True(controller.TryComplete("/tp h", 5, false, out var text));
        markers.Create(new TeleportMarker { Name = "hut", PlayerId = "1001", WorldId = "1" }, 0);
        // The marker added in between makes this Tab search again on the text it holds instead of
        // moving on in the old list, and "home" matches exactly.
        Assert.True(controller.TryComplete(text, text.Length, false, out text));
        Assert.Equal("/tp home", text);
        // With the caret at 2 instead of the end, completion declines.
        Assert.False(controller.TryComplete("/tp h", 2, false, out text));
    }

    [Fact]
    public void APlayerGoneFromTheListIsDisconnected()
    {
        Start();
        // Id (9, 9) matches no entry in ZNet's player list, which holds only the local player
        // here.
        var gone = new ConnectedPlayerInfo(new ZDOID(9, 9), "Gone", string.Empty);
        Assert.Equal(ConnectedPlayerService.CurrentState.Disconnected, new ConnectedPlayerService().ResolveCurrent(gone, out _, out _, out _));
    }

    [Fact]
    public void ADeadOrTeleportingPlayerCannotTeleport()
    {
        var host = Start();
        host.Run("/tp create home");
        Player.m_localPlayer!.m_teleporting = true;
        Assert.Equal("A teleport is already in progress.", host.Run("/tp home"));
        // m_teleporting is still true, so the availability check comes before the in-progress one.
        Player.m_localPlayer.m_dead = true;
        Assert.Equal("The local player or world is not available yet.", host.Run("/tp home"));
    }
}
