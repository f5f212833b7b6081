using BepInEx;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// Starts the example's host, as the program does, in a BepInEx folder of the test's own.
/// </summary>
public abstract class PluginTest : IDisposable
{
    protected readonly string Folder = Directory.CreateTempSubdirectory("tp-tests").FullName;
    private readonly List<Host> _hosts = [];

    protected PluginTest() => Directory.CreateDirectory(Path.GetDirectoryName(MarkerFile)!);

    protected string MarkerFile => Path.Combine(Folder, "config", "UnrestrictedMineralPortals", "teleport-markers.json");
    protected string Log => File.ReadAllText(Path.Combine(Folder, "LogOutput.log"));

    /// <summary>
    /// Config is the text of the plug-in's .cfg file as a user would write it.
    /// </summary>
    protected Host Start(string config = "", params string[] args)
    {
        Paths.ConfigPath = Path.Combine(Folder, "config");
        if (config.Length > 0) File.WriteAllText(Path.Combine(Paths.ConfigPath, "com.torremex.valheim.unrestrictedmineralportals.cfg"), config);
        var host = new Host(args);
        _hosts.Add(host);
        return host;
    }

    public void Dispose()
    {
        foreach (var host in _hosts) host.Dispose();
        Directory.Delete(Folder, true);
    }
}
