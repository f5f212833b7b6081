/*
 * Drives TeleportMarkerService and TeleportMarkerRepository directly on the test's marker file,
 * with no host. Checks operation statuses, the revision counter, and how loading reports counts,
 * missing collections and errors.
 */
using TorreMex.UnrestrictedMineralPortals.Models;
using TorreMex.UnrestrictedMineralPortals.Persistence;
using TorreMex.UnrestrictedMineralPortals.Services;
using Xunit;

namespace Tests;

public sealed class MarkerStorageTests : PluginTest
{
    /// <summary>
    /// Sets only name, player and world, which is all the service needs here.
    /// </summary>
    private static TeleportMarker Marker(string name, string world = "w") => new() { Name = name, PlayerId = "p", WorldId = world };

    [Fact]
    public void ServiceStatusesAndRevision()
    {
        var service = new TeleportMarkerService(new TeleportMarkerRepository(MarkerFile));
        Assert.Equal(MarkerOperationStatus.Success, service.Create(Marker("a"), 1).Status);
        Assert.Equal(MarkerOperationStatus.Duplicate, service.Create(Marker(" A "), 1).Status);
        Assert.Equal(MarkerOperationStatus.LimitReached, service.Create(Marker("b"), 1).Status);
        // A limit of 0 lets "b" in after the limit of 1 refused it, so 0 means no limit.
        Assert.Equal(MarkerOperationStatus.Success, service.Create(Marker("b"), 0).Status);
        Assert.Equal(MarkerOperationStatus.NotFound, service.Delete("p", "other", "a").Status);
        // Only successful changes raise the revision. Two creates give 2, and the duplicate, limit
        // and not-found results leave it alone.
        Assert.Equal(2, service.Revision);
        Assert.Equal(0, service.CountOtherWorlds("p", "w"));
        Assert.Equal(MarkerOperationStatus.Success, service.Delete("p", "w", "A").Status);
        Assert.Equal(3, service.Revision);
    }

    [Fact]
    public void LoadCountsMarkersAndFillsMissingCollections()
    {
        // Player "q" has no Worlds and world "v" has no Markers. Load counts the 2 markers, and
        // listing the empty entries yields empty results. A missing file loads 0.
        File.WriteAllText(MarkerFile, "{\"Players\":{\"p\":{\"Worlds\":{\"w\":{\"Markers\":[{\"Name\":\"a\"},{\"Name\":\"b\"}]},\"v\":{}}},\"q\":{}}}");
        var repository = new TeleportMarkerRepository(MarkerFile);
        Assert.Equal(2, repository.Load());
        Assert.Empty(new TeleportMarkerService(repository).List("q", "w"));
        Assert.Empty(new TeleportMarkerService(repository).List("p", "v"));
        Assert.Equal(0, new TeleportMarkerRepository(MarkerFile + ".missing").Load());
    }

    [Fact]
    public void AFailedLoadOrWriteIsAStorageError()
    {
        File.WriteAllText(MarkerFile, "not json");
        var repository = new TeleportMarkerRepository(MarkerFile);
        Assert.Equal(0, repository.Load());
        Assert.NotNull(repository.LoadError);
        Assert.Equal(MarkerOperationStatus.StorageError, new TeleportMarkerService(repository).Create(Marker("a"), 0).Status);
        // The path lies under a file, so the write cannot happen. The create reports StorageError
        // with an error, and the revision stays 0.
        var blocked = new TeleportMarkerService(new TeleportMarkerRepository(Path.Combine(MarkerFile, "inside-a-file.json")));
        var result = blocked.Create(Marker("a"), 0);
        Assert.Equal(MarkerOperationStatus.StorageError, result.Status);
        Assert.Equal(0, blocked.Revision);
        Assert.NotNull(result.Error);
    }
}
