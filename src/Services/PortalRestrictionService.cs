namespace TorreMex.UnrestrictedMineralPortals.Services;

using TorreMex.UnrestrictedMineralPortals.Configuration;

internal static class PortalRestrictionService
{
    /// <summary>
    /// A null config entry counts as disabled, so the restriction stays.
    /// </summary>
    internal static bool ShouldAllowTeleport()
    {
        return ModConfig.Enabled?.Value ?? false;
    }
}
