using System.Globalization;
namespace TorreMex.UnrestrictedMineralPortals.Services; internal static class WorldIdentityService { internal static bool TryGet(out string worldId) { worldId = string.Empty; if (ZNet.instance == null) return false; worldId = ZNet.instance.GetWorldUID().ToString(CultureInfo.InvariantCulture); return true; } }
