// Stand-in for the game's own classes (the host program, which is not here and is not rebuilt): only
// the members the plug-in calls, plus the fields and calls a host needs to drive them. Written from
// the plug-in's calls, not the game's code. The methods the plug-in patches are never inlined, so
// the patches reach their callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using TMPro;
using UnityEngine;

public class Terminal : MonoBehaviour
{
    public static readonly Dictionary<string, ConsoleCommand> commands = new(StringComparer.OrdinalIgnoreCase);
    public TMP_InputField m_input = new();
    public readonly List<string> m_chatBuffer = new();

    public delegate void ConsoleEvent(ConsoleEventArgs args);

    public class ConsoleEventArgs
    {
        public ConsoleEventArgs(string line, Terminal context) { FullLine = line; Context = context; }
        public string FullLine { get; }
        public Terminal Context { get; }
    }

    /// <summary>
    /// Creating a command registers it under its name.
    /// </summary>
    public class ConsoleCommand
    {
        private readonly ConsoleEvent _action;

        public ConsoleCommand(string command, string description, ConsoleEvent action, bool isCheat = false)
        {
            // The description and isCheat arguments are ignored in this stub, so every command
            // runs without a cheat check, unlike the game, which keeps both for its help list and
            // for gating cheat commands.
            _action = action;
            commands[command] = this;
        }

        public void RunAction(ConsoleEventArgs args) => _action(args);
    }

    public void AddString(string text) => m_chatBuffer.Add(text);

    /// <summary>
    /// The game's own input handling: Enter sends the line; Tab does nothing here.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void UpdateInput()
    {
        if (m_input.isFocused && ZInput.GetKeyDown(KeyCode.Return)) SendInput();
    }

    protected virtual void SendInput() { }
}

public class Chat : Terminal
{
    public static Chat? instance;

    private void Awake() => instance = this;

    public bool HasFocus() => m_input.isFocused;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() => UpdateInput();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide() => m_input.DeactivateInputField();

    /// <summary>
    /// Runs a line that starts with "/" as the registered command named by its first word.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void SendInput()
    {
        // A line with no leading slash, or one whose first word names no registered command, is
        // cleared and dropped in this stub, whereas the game's chat sends plain text as a chat
        // message.
        var line = m_input.text;
        m_input.text = string.Empty;
        m_input.caretPosition = 0;
        if (line.StartsWith('/') && commands.TryGetValue(line[1..].Split(' ')[0], out var command))
            command.RunAction(new ConsoleEventArgs(line, this));
    }
}

public class World
{
    public long m_uid;
}

public class ZNet
{
    public static ZNet? instance;
    public World m_world = new();
    public bool m_isServer = true;
    public bool m_singlePlayer = true;
    public readonly List<PlayerInfo> m_players = new();

    public static bool IsSinglePlayer => instance?.m_singlePlayer ?? false;
    public static World? GetWorldIfIsHost() => instance is { m_isServer: true } ? instance.m_world : null;
    public long GetWorldUID() => m_world.m_uid;
    public ZDOID LocalPlayerCharacterID => Player.m_localPlayer?.GetZDOID() ?? default;
    public List<PlayerInfo> GetPlayerList() => m_players;

    public struct PlayerInfo
    {
        public string m_name;
        public ZDOID m_characterID;
        public UserInfo m_userInfo;
        public bool m_publicPosition;
        public Vector3 m_position;
    }

    public struct UserInfo
    {
        public string m_serverAssignedDisplayName;
    }
}

public readonly record struct ZDOID(long UserID, uint ID)
{
    public override string ToString() => $"{UserID}:{ID}";
}

public class ZDOMan
{
    public static ZDOMan? instance;
    public readonly Dictionary<ZDOID, ZDO> m_objectsByID = new();

    public ZDO? GetZDO(ZDOID id) => m_objectsByID.GetValueOrDefault(id);
}

public class ZDO
{
    public Vector3 m_position;
    public Quaternion m_rotation = Quaternion.identity;

    public Vector3 GetPosition() => m_position;
    public Quaternion GetRotation() => m_rotation;
}

public class Game
{
    public static Game? instance;
    public PlayerProfile? m_playerProfile;
    public bool m_waitingForRespawn;

    public PlayerProfile? GetPlayerProfile() => m_playerProfile;
    public bool WaitingForRespawn() => m_waitingForRespawn;
}

public class PlayerProfile
{
    private readonly long _playerID;

    public PlayerProfile(long playerID) => _playerID = playerID;
    public long GetPlayerID() => _playerID;
}

public class Player : MonoBehaviour
{
    public static Player? m_localPlayer;
    private static readonly List<Player> s_players = new();
    public string m_name = string.Empty;
    public ZDOID m_zdoid;
    public bool m_dead;
    public bool m_teleporting;

    private void Awake() => s_players.Add(this);
    private void OnDestroy() => s_players.Remove(this);

    public static List<Player> GetAllPlayers() => s_players;
    public ZDOID GetZDOID() => m_zdoid;
    public string GetPlayerName() => m_name;
    public bool IsDead() => m_dead;
    public bool IsTeleporting() => m_teleporting;

    /// <summary>
    /// Moves the player at once; refused while a teleport is in progress.
    /// </summary>
    public bool TeleportTo(Vector3 pos, Quaternion rot, bool distantTeleport)
    {
        if (IsTeleporting()) return false;
        transform.position = pos;
        transform.rotation = rot;
        return true;
    }
}

public class Inventory
{
    public readonly List<ItemDrop.ItemData> m_inventory = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsTeleportable() => m_inventory.All(item => item.m_teleportable);
}

public class ItemDrop
{
    public class ItemData
    {
        public string m_description = string.Empty;
        public bool m_teleportable = true;
        public float m_weight = 1f;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTooltip(ItemData item, int qualityLevel, bool crafting, float worldLevel, int stackOverride = -1)
        {
            var text = new StringBuilder(item.m_description);
            if (!item.m_teleportable) text.Append("\n<color=orange>$item_noteleport</color>");
            text.Append($"\n$item_weight: <color=orange>{item.m_weight:0.0}</color>");
            return text.ToString();
        }
    }
}

public class InventoryGrid : MonoBehaviour
{
    public readonly List<Element> m_elements = new();

    public class Element
    {
        public Component m_noteleport = null!;
    }

    /// <summary>
    /// Shows the inventory: one element an item, whose no-teleport icon is shown for a no-teleport
    /// item.
    /// </summary>
    public void UpdateInventory(Inventory inventory)
    {
        foreach (var item in inventory.m_inventory)
        {
            var icon = new GameObject("noteleport").AddComponent<Component>();
            icon.transform.parent = transform;
            icon.gameObject.SetActive(!item.m_teleportable);
            m_elements.Add(new Element { m_noteleport = icon });
        }
    }
}

public static class ZInput
{
    private static readonly HashSet<KeyCode> s_keys = new();
    private static int s_frame = -1;

    /// <summary>
    /// Holds these keys down during the next frame only.
    /// </summary>
    public static void Press(params KeyCode[] keys)
    {
        s_keys.Clear();
        s_keys.UnionWith(keys);
        s_frame = Time.frameCount + 1;
    }

    public static bool GetKey(KeyCode key) => Time.frameCount == s_frame && s_keys.Contains(key);
    public static bool GetKeyDown(KeyCode key) => GetKey(key);
}

public class Localization
{
    public static Localization? instance;
    private readonly string _language;

    public Localization(string language) => _language = language;
    public string GetSelectedLanguage() => _language;
}
