/*
 * Plays the mod loader's and the engine's part for the plug-in. It fills the static game
 * instances, then adds Plugin to a loader object, whose Awake runs at once inside AddComponent.
 * Each input line then becomes either chat input or a host action, followed by a fixed batch of
 * frames so every behaviour's Update sees it. Run returns only what the chat gained during the
 * call. Dispose destroys the loader before the tracked objects and clears the statics, so a later
 * Host in the same process starts empty.
 */
using System.Globalization;
using TorreMex.UnrestrictedMineralPortals;
using UnityEngine;

namespace Example;

/// <summary>
/// The host's part: a world of stand-ins, the plug-in loaded as the mod loader does, and the
/// engine's frames after each line a player types or does.
/// </summary>
public sealed class Host : IDisposable
{
    private const int FramesPerLine = 25;
    /// <summary>
    /// Every object Make creates, so that Dispose and Leave can destroy them; the loader is kept
    /// apart.
    /// </summary>
    private readonly List<GameObject> _objects = [];
    /// <summary>
    /// Players added by #join, keyed by name, so #leave can find their list entry and body.
    /// </summary>
    private readonly Dictionary<string, ZNet.PlayerInfo> _others = [];
    private readonly GameObject _loader;
    private readonly Player _player;
    private readonly Chat _chat;
    private readonly Inventory _inventory = new();
    private readonly InventoryGrid _grid;
    /// <summary>
    /// The local player holds ZDOID(1, 1), so joined players start at 2.
    /// </summary>
    private uint _nextId = 2;

    public Host(string[] args)
    {
        // World uid 1 and profile id 1001 match the WorldId "1" and PlayerId "1001" that the tests
        // give markers.
        ZNet.instance = new ZNet { m_world = new World { m_uid = 1 } };
        Game.instance = new Game { m_playerProfile = new PlayerProfile(1001) };
        _player = MakePlayer("Torre", default, new ZDOID(1, 1));
        Player.m_localPlayer = _player;
        ZNet.instance.m_players.Add(new ZNet.PlayerInfo { m_name = _player.m_name, m_characterID = _player.m_zdoid, m_publicPosition = true });
        _chat = Make("Chat", default).AddComponent<Chat>();
        // A 10-weight ore item marked not teleportable, which #portal, #inventory and #tooltip
        // inspect.
        _inventory.m_inventory.Add(new ItemDrop.ItemData { m_description = "$item_copperore_description", m_teleportable = false, m_weight = 10f });
        _grid = Make("InventoryGrid", default).AddComponent<InventoryGrid>();
        _grid.UpdateInventory(_inventory);
        _loader = new GameObject("BepInEx_Manager");
        // Everything above exists when Awake runs inside AddComponent; Localization is set only
        // afterwards.
        _loader.AddComponent<Plugin>();
        var language = Array.IndexOf(args, "-language");
        // "-language German" picks German; a missing flag, or one with no word after it, falls
        // back to English.
        Localization.instance = new Localization(language >= 0 && language + 1 < args.Length ? args[language + 1] : "English");
        RunFrames();
    }

    /// <summary>
    /// Plays one line, runs half a second of frames, and returns what the chat and the host print.
    /// </summary>
    public string Run(string line)
    {
        // The buffer length before this line, so only chat lines added during this call are
        // returned.
        var said = _chat.m_chatBuffer.Count;
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string? printed = null;
        switch (words.FirstOrDefault())
        {
            // "#tab /tp ho" first replaces the field with "/tp ho" (the text after the 5
            // characters "#tab "); a bare #tab presses Tab on what the field already holds.
            case "#tab": Type(line.Length > 5 ? line[5..] : string.Empty); ZInput.Press(KeyCode.Tab); break;
            case "#shift-tab": ZInput.Press(KeyCode.LeftShift, KeyCode.Tab); break;
            case "#move" when words.Length == 4: _player.transform.position = Position(words, 1); break;
            case "#move": printed = "position: " + _player.transform.position; break;
            // "far" lists the player in ZNet without a body in the scene; "private" hides their
            // position.
            case "#join" when words.Length >= 5: Join(words[1], Position(words, 2), words.Contains("far"), words.Contains("private")); break;
            case "#leave" when words.Length == 2: Leave(words[1]); break;
            // A bare capsule that blocks overlap checks at that spot.
            case "#block" when words.Length == 4: Make("Obstacle", Position(words, 1)).AddComponent<CapsuleCollider>(); break;
            case "#world" when words.Length == 2: ZNet.instance!.m_world = new World { m_uid = long.Parse(words[1], CultureInfo.InvariantCulture) }; break;
            case "#portal" or "#inventory" or "#tooltip": break;
            // Any other # word, or a known one with the wrong word count, is reported rather than
            // typed into chat.
            case { } host when host.StartsWith('#'): printed = "unknown host line: " + line; break;
            // An empty line has no first word and lands here; Type leaves the field as it is, so
            // Return sends what it already holds.
            default: Type(line); ZInput.Press(KeyCode.Return); break;
        }
        // Results are read only after these frames, once the plug-in's Update has handled the key
        // press.
        RunFrames();
        printed ??= words.FirstOrDefault() switch
        {
            "#tab" or "#shift-tab" => "input: " + _chat.m_input.text,
            "#portal" => "teleportable: " + _inventory.IsTeleportable(),
            "#inventory" => "no-teleport icons shown: " + _grid.m_elements.Count(x => x.m_noteleport.gameObject.activeInHierarchy),
            "#tooltip" => ItemDrop.ItemData.GetTooltip(_inventory.m_inventory[0], 1, false, 0f, -1),
            _ => null
        };
        // Chat lines from this call, then the host's own line, joined by newlines; empty when
        // there are neither.
        var lines = _chat.m_chatBuffer.Skip(said).ToList();
        if (printed is not null) lines.Add(printed);
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Destroys the plug-in first, as the game does on quit, then the rest of the world.
    /// </summary>
    public void Dispose()
    {
        // Prepend puts the loader first, so the plug-in's OnDestroy runs while the world objects
        // still exist.
        foreach (var gameObject in _objects.Prepend(_loader)) UnityEngine.Object.Destroy(gameObject);
        Terminal.commands.Clear();
        ZNet.instance = null;
        Game.instance = null;
        Player.m_localPlayer = null;
        Chat.instance = null;
        Localization.instance = null;
    }

    private static void RunFrames()
    {
        for (var frame = 0; frame < FramesPerLine; frame++) MonoBehaviour.RunFrame();
    }

    /// <summary>
    /// Focuses the chat; a text, when given, takes the place of what the field held.
    /// </summary>
    private void Type(string text)
    {
        _chat.m_input.ActivateInputField();
        if (text.Length == 0) return;
        _chat.m_input.text = text;
        _chat.m_input.caretPosition = text.Length;
    }

    private void Join(string name, Vector3 position, bool far, bool hidden)
    {
        // Arguments are evaluated left to right, so both parts get the same value, e.g. 2 and 2,
        // and the next join gets 3.
        var id = new ZDOID(_nextId, _nextId++);
        _others[name] = new ZNet.PlayerInfo { m_name = name, m_characterID = id, m_publicPosition = !hidden, m_position = position };
        ZNet.instance!.m_players.Add(_others[name]);
        // A far player exists only in ZNet's list, with no Player object or collider.
        if (!far) MakePlayer(name, position, id);
    }

    private void Leave(string name)
    {
        if (!_others.Remove(name, out var info)) return;
        ZNet.instance!.m_players.Remove(info);
        // ToList copies the matches first, because the loop removes them from _objects.
        foreach (var gameObject in _objects.Where(x => x.GetComponent<Player>()?.GetZDOID() == info.m_characterID).ToList())
        {
            UnityEngine.Object.Destroy(gameObject);
            _objects.Remove(gameObject);
        }
    }

    private Player MakePlayer(string name, Vector3 position, ZDOID id)
    {
        var player = Make(name, position).AddComponent<Player>();
        player.m_name = name;
        player.m_zdoid = id;
        // The collider makes each player an obstacle for overlap checks, like #block.
        player.gameObject.AddComponent<CapsuleCollider>();
        return player;
    }

    private GameObject Make(string name, Vector3 position)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = position;
        _objects.Add(gameObject);
        return gameObject;
    }

    /// <summary>
    /// The invariant culture reads "1.5" the same everywhere; a word that is not a number throws
    /// FormatException.
    /// </summary>
    private static Vector3 Position(string[] words, int start) => new(
        float.Parse(words[start], CultureInfo.InvariantCulture),
        float.Parse(words[start + 1], CultureInfo.InvariantCulture),
        float.Parse(words[start + 2], CultureInfo.InvariantCulture));
}
