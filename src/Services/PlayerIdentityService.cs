/*
 * Gets the local profile's player id as invariant-culture text, failing when no profile exists.
 */
using System.Globalization;

namespace TorreMex.UnrestrictedMineralPortals.Services
{
    internal static class PlayerIdentityService
    {
        internal static bool TryGet(out string playerId)
        {
            playerId = string.Empty;
            var profile = Game.instance?.GetPlayerProfile();
            if (profile is null) return false;
            // Invariant culture keeps the id text identical regardless of system locale.
            playerId = profile.GetPlayerID().ToString(CultureInfo.InvariantCulture);
            return true;
        }
    }
}
