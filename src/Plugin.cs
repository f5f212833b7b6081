/*
 * Starts the mod under BepInEx: it binds configuration, sets up localization, creates one Harmony
 * instance and builds the personal teleport-marker command and its chat autocomplete. It then
 * postfixes the game's Inventory.IsTeleportable() and adds the tooltip patch. Each feature sits in
 * its own try/catch, so a failure in markers, autocomplete or tooltips is logged while the other
 * features keep running. Only a failure in the main startup path undoes every patch made under
 * this Harmony id. Restriction icons are hidden by a timer driven from Update rather than by a
 * patch.
 */
using System;
using System.Reflection;
using TorreMex.UnrestrictedMineralPortals.Commands;
using TorreMex.UnrestrictedMineralPortals.Configuration;
using TorreMex.UnrestrictedMineralPortals.Localization;
using TorreMex.UnrestrictedMineralPortals.Patches;
using TorreMex.UnrestrictedMineralPortals.Persistence;
using TorreMex.UnrestrictedMineralPortals.Services;
using TorreMex.UnrestrictedMineralPortals.Utilities;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace TorreMex.UnrestrictedMineralPortals
{
    [BepInPlugin("com.torremex.valheim.unrestrictedmineralportals", "Portal Ores & Teleport Markers", "2.3.2")]
    public sealed class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Shared by every patching method and by OnDestroy. It stays null until Awake creates it,
        /// and it is reset to null after UnpatchSelf.
        /// </summary>
        private Harmony? _harmony;
        private Terminal.ConsoleCommand? _teleportMarkerCommand;
        private TeleportMarkerService? _teleportMarkerService;
        /// <summary>
        /// Static so that services and patches elsewhere can log through the plugin's BepInEx
        /// source.
        /// </summary>
        internal static ManualLogSource Log { get; private set; } = null!;

        private void Awake()
        {
            // Assigned before anything else so that every later step, including the catch block,
            // can log.
            Log = Logger;
            try
            {
                // Both configurations are bound before any step reads ModConfig values such as
                // DebugLogging.
                ModConfig.Bind(Config);
                TeleportMarkerConfig.Bind(Config);
                LanguageManager.Initialize();
                // Created before InitializeTeleportMarkers, because the autocomplete patching it
                // triggers dereferences _harmony with the null-forgiving operator.
                _harmony = new Harmony("com.torremex.valheim.unrestrictedmineralportals");
                InitializeTeleportMarkers();

                var target = GameCompatibility.FindTargetMethod();
                // If Inventory.IsTeleportable() is missing, the portal postfix and the icon and
                // tooltip setup are skipped. Marker setup has already run by this point.
                if (target is null)
                {
                    Log.LogError($"Compatibility check failed: {GameCompatibility.TargetType}.{GameCompatibility.TargetMethod}() was not found. No patches were applied; original game behavior is preserved.");
                    return;
                }

                var postfix = AccessTools.DeclaredMethod(typeof(PortalRestrictionPatch), nameof(PortalRestrictionPatch.Postfix));
                // The postfix runs after the game's teleport check, so the game method still runs
                // first and the postfix sees its result.
                _harmony.Patch(target, postfix: new HarmonyMethod(postfix));
                Log.LogInfo($"Patch strategy: postfix on {GameCompatibility.TargetType}.{GameCompatibility.TargetMethod}().");
                ApplyItemIconPatches();
                Log.LogInfo("Portal Ores & Teleport Markers 2.3.2 loaded successfully.");
            }
            catch (Exception ex)
            {
                // UnpatchSelf removes every patch made under this instance's id, including
                // autocomplete patches applied earlier in Awake.
                _harmony?.UnpatchSelf();
                _harmony = null;
                Log.LogError($"Failed to initialize Portal Ores & Teleport Markers; original game behavior is preserved.\n{ex}");
            }
        }

        /// <summary>
        /// Wires repository, marker service, teleport service and connected-player lookup into the
        /// "tp" console command, then adds autocomplete. Any exception is caught here, so Awake
        /// still goes on to apply the portal patch.
        /// </summary>
        private void InitializeTeleportMarkers()
        {
            try
            {
                var path = System.IO.Path.Combine(BepInEx.Paths.ConfigPath, "UnrestrictedMineralPortals", "teleport-markers.json");
                // A Null graphics device means no rendering, as on a dedicated server. There,
                // marker setup is skipped and an existing marker file is only reported and left
                // untouched.
                if (UnityEngine.SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null)
                {
                    if (System.IO.File.Exists(path))
                    {
                        Log.LogWarning("A server-synchronized marker file was found but server synchronization is disabled in this version. The file was preserved.");
                    }

                    Log.LogInfo("Personal teleport markers are not initialized on a dedicated server.");
                    return;
                }

                var repository = new TeleportMarkerRepository(path);
                var loaded = repository.Load();
                // A read failure is logged, but setup continues with whatever Load returned, so
                // the command stays usable.
                if (repository.LoadError is not null)
                    Log.LogError($"Failed to read teleport marker data. Existing data will not be overwritten: {repository.LoadError}");
                _teleportMarkerService = new TeleportMarkerService(repository);
                var teleportService = new TeleportService();
                var connectedPlayers = new ConnectedPlayerService();
                var teleportHandler = new TeleportCommandHandler(_teleportMarkerService, teleportService, connectedPlayers);
                // The handler's Handle method is passed as the console event delegate.
                // GameCompatibility picks a matching constructor by reflection.
                _teleportMarkerCommand = GameCompatibility.CreateConsoleCommand("tp", "Personal teleport markers", teleportHandler.Handle);
                ApplyAutocompletePatches(new TeleportAutoCompleteController(_teleportMarkerService, connectedPlayers));

                Log.LogInfo("Player teleport command initialized successfully.");
                Log.LogInfo($"Local teleport markers initialized successfully. {loaded} marker(s) loaded.");
                if (ModConfig.DebugLogging.Value)
                {
                    Log.LogDebug($"Teleport marker storage: {repository.FilePath}");
                }
            }
            catch (Exception ex)
            {
                Log.LogError($"Failed to initialize teleport markers. Portal features remain available.\n{ex}");
            }
        }

        /// <summary>
        /// Unity calls this every frame. Both ticks throttle or check their own conditions, so the
        /// per-frame cost stays small.
        /// </summary>
        private void Update()
        {
            LanguageManager.Tick();
            ItemRestrictionUiService.Tick();
        }

        /// <summary>
        /// Patches the chat terminal's input update with a prefix, and Chat.Hide, Chat.SendInput
        /// and Chat.Update with postfixes. These drive the controller's suggestions and clear them
        /// when chat closes or input is sent.
        /// </summary>
        private void ApplyAutocompletePatches(TeleportAutoCompleteController controller)
        {
            MethodInfo? updateTarget = null;
            MethodInfo? hideTarget = null;
            MethodInfo? sendTarget = null;
            MethodInfo? chatUpdateTarget = null;
            try
            {
                updateTarget = AccessTools.DeclaredMethod(typeof(Terminal), "UpdateInput", Type.EmptyTypes);
                hideTarget = AccessTools.DeclaredMethod(typeof(Chat), "Hide", Type.EmptyTypes);
                sendTarget = AccessTools.DeclaredMethod(typeof(Chat), "SendInput", Type.EmptyTypes);
                chatUpdateTarget = AccessTools.DeclaredMethod(typeof(Chat), "Update", Type.EmptyTypes);
                // All four targets and the input-field check are validated before anything is
                // patched, so a missing member throws before any patch is applied.
                if (updateTarget is null || hideTarget is null || sendTarget is null
                    || chatUpdateTarget is null || !ChatAutoCompletePatch.IsCompatible)
                    throw new MissingMethodException("Expected Terminal.UpdateInput(), Chat.Update(), Chat.Hide(), Chat.SendInput(), or Terminal.m_input was not found.");
                // The controller is handed to the patch class before the patches go in, so the
                // first prefix call already has it.
                ChatAutoCompletePatch.Initialize(controller);
                var prefix = AccessTools.DeclaredMethod(typeof(ChatAutoCompletePatch), nameof(ChatAutoCompletePatch.UpdateInputPrefix));
                var cancel = AccessTools.DeclaredMethod(typeof(ChatAutoCompletePatch), nameof(ChatAutoCompletePatch.CancelPostfix));
                var chatUpdate = AccessTools.DeclaredMethod(typeof(ChatAutoCompletePatch), nameof(ChatAutoCompletePatch.ChatUpdatePostfix));
                _harmony!.Patch(updateTarget, prefix: new HarmonyMethod(prefix));
                _harmony.Patch(hideTarget, postfix: new HarmonyMethod(cancel));
                _harmony.Patch(sendTarget, postfix: new HarmonyMethod(cancel));
                _harmony.Patch(chatUpdateTarget, postfix: new HarmonyMethod(chatUpdate));
                Log.LogInfo("Teleport marker autocomplete initialized successfully.");
                if (ModConfig.DebugLogging.Value)
                    Log.LogDebug("Autocomplete target: Terminal.UpdateInput() on focused Chat instances; input: Terminal.m_input (TMP_InputField).");
            }
            catch (Exception ex)
            {
                // Rollback is per method, patch type and owner id, so it removes only this mod's
                // autocomplete patches and leaves the portal and tooltip patches in place.
                if (updateTarget is not null) _harmony?.Unpatch(updateTarget, HarmonyPatchType.Prefix, "com.torremex.valheim.unrestrictedmineralportals");
                if (hideTarget is not null) _harmony?.Unpatch(hideTarget, HarmonyPatchType.Postfix, "com.torremex.valheim.unrestrictedmineralportals");
                if (sendTarget is not null) _harmony?.Unpatch(sendTarget, HarmonyPatchType.Postfix, "com.torremex.valheim.unrestrictedmineralportals");
                if (chatUpdateTarget is not null) _harmony?.Unpatch(chatUpdateTarget, HarmonyPatchType.Postfix, "com.torremex.valheim.unrestrictedmineralportals");
                Log.LogError($"Failed to initialize teleport marker autocomplete. Other mod features remain available.\n{ex}");
            }
        }

        /// <summary>
        /// Icon hiding needs no patch here: this only reports whether the reflected fields exist,
        /// and Tick does the work. The tooltip postfix is applied separately, so a failure in one
        /// part does not disable the other.
        /// </summary>
        private void ApplyItemIconPatches()
        {
            MethodInfo? tooltipTarget = null;
            try
            {
                Log.LogInfo(ItemRestrictionUiService.IsCompatible
                    ? "RestrictionIconPatch: Active (timed InventoryGrid element refresh)."
                    : "RestrictionIconPatch: Failed (compatible element fields not found). Portal transport remains active.");
            }
            catch (Exception ex) { Log.LogError($"RestrictionIconPatch: Failed. Portal transport remains active.\n{ex}"); }
            try
            {
                tooltipTarget = GameCompatibility.FindTooltipMethod();
                var postfix = AccessTools.DeclaredMethod(typeof(ItemTeleportRestrictionTooltipPatch), nameof(ItemTeleportRestrictionTooltipPatch.TooltipPostfix));
                if (tooltipTarget is null || postfix is null)
                    Log.LogWarning("TooltipPatch: Failed (compatible method not found). Icon hiding remains active.");
                else
                {
                    _harmony!.Patch(tooltipTarget, postfix: new HarmonyMethod(postfix));
                    Log.LogInfo("TooltipPatch: Active.");
                }
            }
            catch (Exception ex)
            {
                // Removes the tooltip postfix if Patch threw after the target was found.
                if (tooltipTarget is not null) _harmony!.Unpatch(tooltipTarget, HarmonyPatchType.Postfix, "com.torremex.valheim.unrestrictedmineralportals");
                Log.LogError($"TooltipPatch: Failed. Icon hiding and portal transport remain active.\n{ex}");
            }
            if (ModConfig.DebugLogging.Value) Log.LogDebug(GameCompatibility.CompatibilityReport());
        }

        private void OnDestroy()
        {
            _harmony?.UnpatchSelf();
            _harmony = null;
        }
    }
}
