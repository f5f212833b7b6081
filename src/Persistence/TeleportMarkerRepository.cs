/*
 * Keeps the whole marker database in memory and persists it as one JSON file. Load reads the file.
 * Read and MutateAndSave then share a single lock, so an operation never sees the database
 * mid-change. A failed load records LoadError and blocks every later save, so an unreadable file
 * is never replaced by an empty database. Saves write a temporary file, copy the current file to a
 * backup, and then swap the new file in.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using TorreMex.UnrestrictedMineralPortals.Models;

namespace TorreMex.UnrestrictedMineralPortals.Persistence;

internal sealed class TeleportMarkerRepository
{
    private readonly string _path;
    private readonly object _sync = new();
    private TeleportMarkerDatabase _database = new();
    private bool _writesAllowed = true;

    internal TeleportMarkerRepository(string path) => _path = path;
    internal string? LoadError { get; private set; }
    internal string FilePath => _path;

    internal int Load()
    {
        lock (_sync)
        {
            // A missing or zero-length file counts as an empty database: it returns 0 and writes
            // stay allowed.
            if (!File.Exists(_path) || new FileInfo(_path).Length == 0) return 0;
            try
            {
                using var stream = File.OpenRead(_path);
                // A null deserialization result falls back to a new, empty database.
                _database = (TeleportMarkerDatabase)CreateSerializer().ReadObject(stream) ?? new();
                // Normalize replaces null collections so later code can iterate without null
                // checks. The returned count covers every world of every player.
                Normalize(_database); return CountMarkers(_database);
            }
            catch (Exception exception) { LoadError = exception.Message; _writesAllowed = false; return 0; }
        }
    }

    internal T Read<T>(Func<TeleportMarkerDatabase, T> operation) { lock (_sync) return operation(_database); }
    /// <summary>
    /// The operation returns whether it changed anything. When it returns false, nothing is written
    /// and the call still reports success with a null error.
    /// </summary>
    internal bool MutateAndSave(Func<TeleportMarkerDatabase, bool> operation, out string? error)
    {
        lock (_sync) { if (!_writesAllowed) { error = "O arquivo existente não pôde ser carregado; a gravação foi bloqueada para preservar os dados."; return false; } if (!operation(_database)) { error = null; return true; } return SaveLocked(out error); }
    }

    private bool SaveLocked(out string? error)
    {
        var directory = Path.GetDirectoryName(_path)!; var temporary = _path + ".tmp"; var backup = _path + ".bak";
        try { Directory.CreateDirectory(directory);
          // Flush(true) pushes the written data to disk before the file is swapped into place.
          using (var stream = new FileStream(temporary, FileMode.Create, FileAccess.Write, FileShare.None)) { CreateSerializer().WriteObject(stream, _database); stream.Flush(true); }
          // File.Replace swaps the file in one step. If it throws a platform, IO or access
          // exception, the temporary file is copied over the target and then deleted. A first save
          // just moves the temporary file into place.
          if (File.Exists(_path)) { File.Copy(_path, backup, true); try { File.Replace(temporary, _path, null); } catch (Exception exception) when (exception is PlatformNotSupportedException or IOException or UnauthorizedAccessException) { File.Copy(temporary, _path, true); File.Delete(temporary); } } else File.Move(temporary, _path);
          error = null; return true; }
        catch (Exception exception) { error = exception.ToString(); try { if (File.Exists(temporary)) File.Delete(temporary); } catch { } return false; }
    }
    /// <summary>
    /// UseSimpleDictionaryFormat writes dictionaries as JSON objects keyed by their keys rather
    /// than as arrays of key/value pairs.
    /// </summary>
    private static DataContractJsonSerializer CreateSerializer() { var settings = new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true }; return new(typeof(TeleportMarkerDatabase), settings); }
    private static void Normalize(TeleportMarkerDatabase database) { database.Players ??= new(); foreach (var player in database.Players.Values) { player.Worlds ??= new(); foreach (var world in player.Worlds.Values) world.Markers ??= new(); } }
    /// <summary>
    /// Example: two players whose worlds hold 3 and 2 markers give 5.
    /// </summary>
    private static int CountMarkers(TeleportMarkerDatabase database) { int count = 0; foreach (var player in database.Players.Values) foreach (var world in player.Worlds.Values) count += world.Markers.Count; return count; }
}
