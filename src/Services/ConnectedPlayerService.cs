/*
 * Lists the other players connected to the current ZNet session and works out where a chosen one
 * is right now. Each lookup reads the live ZNet player list again, so a player who has left is
 * reported as disconnected rather than served from a stale copy. Position resolution tries three
 * sources in order and returns the first one whose values are all finite.
 */
using System.Collections.Generic;
using System.Linq;
using TorreMex.UnrestrictedMineralPortals.Configuration;
using TorreMex.UnrestrictedMineralPortals.Models;
using UnityEngine;

namespace TorreMex.UnrestrictedMineralPortals.Services
{
    internal sealed class ConnectedPlayerService
    {
        internal enum PositionSource { PlayerTransform, Zdo, PublicMapData }
        internal enum CurrentState { Ready, Disconnected, PositionUnavailable, PositionNotShared }
        internal bool IsAvailable => ZNet.instance is not null;

        internal List<ConnectedPlayerInfo> ListOthers()
        {
            if (!IsAvailable) return new List<ConnectedPlayerInfo>();
            // Used to exclude the local character from the list.
            var local = ZNet.instance.LocalPlayerCharacterID;
            // Blank names are dropped and duplicate character ids keep only their first entry.
            // Sorting is case-insensitive, so "bob" and "Bob" sit together.
            var players = ZNet.instance.GetPlayerList()
                .Where(x => x.m_characterID != local && !string.IsNullOrWhiteSpace(x.m_name))
                .Select(x => new ConnectedPlayerInfo(x.m_characterID, x.m_name.Trim(),
                    PlatformDisplayName(x)))
                .GroupBy(x => x.CharacterId)
                .Select(x => x.First())
                .OrderBy(x => x.Name, System.StringComparer.CurrentCultureIgnoreCase)
                .ToList();
            if (ModConfig.DebugLogging.Value)
                foreach (var player in players)
                {
                    var instance = FindActivePlayer(player.CharacterId);
                    Plugin.Log.LogDebug($"Connected player discovered: characterName='{player.CharacterName}', platformDisplayName='{player.PlatformDisplayName}', hasPlayerInstance={instance is not null}, hasTransform={instance is not null}, hasZNetView={ZDOMan.instance?.GetZDO(player.CharacterId) is not null}.");
                }
            return players;
        }

        internal CurrentState ResolveCurrent(ConnectedPlayerInfo player, out Vector3 position, out Quaternion rotation,
            out PositionSource source)
        {
            position = default; rotation = Quaternion.identity; source = PositionSource.PlayerTransform;
            if (!IsAvailable) return CurrentState.Disconnected;
            var raw = ZNet.instance.GetPlayerList().FirstOrDefault(x => x.m_characterID == player.CharacterId);
            // PlayerInfo is a struct, so FirstOrDefault yields a default entry when nothing
            // matches. The id comparison detects that case.
            if (raw.m_characterID != player.CharacterId) return CurrentState.Disconnected;
            var actor = FindActivePlayer(player.CharacterId);
            // A loaded, active Player object gives the freshest transform.
            if (actor is not null)
            {
                position = actor.transform.position; rotation = actor.transform.rotation; source = PositionSource.PlayerTransform;
                if (Valid(position) && Valid(rotation)) return CurrentState.Ready;
            }
            // Falls back to the networked object's stored position when no live instance is found
            // or its transform holds NaN or infinity.
            var zdo = ZDOMan.instance?.GetZDO(player.CharacterId);
            if (zdo is not null)
            {
                position = zdo.GetPosition(); rotation = zdo.GetRotation(); source = PositionSource.Zdo;
                if (Valid(position) && Valid(rotation)) return CurrentState.Ready;
            }
            // Public map data is the last fallback. A player who does not share their position
            // yields PositionNotShared rather than a guess.
            if (!raw.m_publicPosition) return CurrentState.PositionNotShared;
            // The map only carries a position, so rotation is set to identity.
            position = raw.m_position; rotation = Quaternion.identity; source = PositionSource.PublicMapData;
            return Valid(position) ? CurrentState.Ready : CurrentState.PositionUnavailable;
        }

        /// <summary>
        /// Skips the local player, inactive objects and null entries, and matches on network id.
        /// </summary>
        private static Player? FindActivePlayer(ZDOID characterId) =>
            Player.GetAllPlayers().FirstOrDefault(player => player is not null
                && player != Player.m_localPlayer
                && player.gameObject.activeInHierarchy
                && player.GetZDOID() == characterId);

        private static string PlatformDisplayName(ZNet.PlayerInfo player) =>
            player.m_userInfo.m_serverAssignedDisplayName ?? string.Empty;

        /// <summary>
        /// Valid means no component is NaN or infinite. For example, (1, NaN, 3) fails.
        /// </summary>
        private static bool Valid(Vector3 value) => Finite(value.x) && Finite(value.y) && Finite(value.z);

        private static bool Valid(Quaternion value) => Finite(value.x) && Finite(value.y)
                                                        && Finite(value.z) && Finite(value.w);

        private static bool Finite(float value) => !float.IsNaN(value) && !float.IsInfinity(value);
    }
}
