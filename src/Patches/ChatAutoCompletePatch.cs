/*
 * Lets Tab complete text in the focused chat input through a shared
 * TeleportAutoCompleteController. It also cancels the controller's completion when chat closes,
 * input is submitted or chat loses focus. Initialize must store the controller first; until then
 * every hook does nothing. The terminal's private input field is read by reflection, and
 * IsCompatible reports whether that field was found.
 */
using System.Reflection;
using TorreMex.UnrestrictedMineralPortals.Commands;
using TorreMex.UnrestrictedMineralPortals.Configuration;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace TorreMex.UnrestrictedMineralPortals.Patches;

internal static class ChatAutoCompletePatch
{
    /// <summary>
    /// AccessTools.Field yields null when the field does not exist, which makes IsCompatible false
    /// and leaves UpdateInputPrefix always returning true.
    /// </summary>
    private static readonly FieldInfo? InputField =
        AccessTools.Field(typeof(Terminal), "m_input");
    private static TeleportAutoCompleteController? _controller;

    internal static bool IsCompatible => InputField != null;

    internal static void Initialize(TeleportAutoCompleteController controller) =>
        _controller = controller;

    /// <summary>
    /// Returning true lets the patched input update run unchanged. This happens when the feature or
    /// autocomplete is off, the instance is not the active focused chat, no controller is set, Tab
    /// was not pressed this frame, or the controller has no completion.
    /// </summary>
    internal static bool UpdateInputPrefix(Terminal __instance)
    {
        if (!TeleportMarkerConfig.Enabled.Value ||
            !TeleportMarkerConfig.AutoCompleteEnabled.Value ||
            __instance is not Chat chat ||
            !ReferenceEquals(Chat.instance, chat) ||
            !chat.HasFocus() ||
            _controller == null)
            return true;

        var input = InputField?.GetValue(chat) as TMP_InputField;
        if (input == null || !input.isFocused || !ZInput.GetKeyDown(KeyCode.Tab))
            return true;

        // Holding either Shift key passes reverse = true, so Shift+Tab asks the controller for the
        // opposite direction.
        var reverse = ZInput.GetKey(KeyCode.LeftShift) ||
            ZInput.GetKey(KeyCode.RightShift);
        if (!_controller.TryComplete(input.text, input.caretPosition, reverse, out var value))
            return true;

        // Caret, selection anchor and selection focus all move to the end of the completed text,
        // so nothing is left selected and typing continues after it.
        input.text = value;
        input.caretPosition = value.Length;
        input.selectionAnchorPosition = value.Length;
        input.selectionFocusPosition = value.Length;
        input.ActivateInputField();
        // Returning false skips the original input update for this frame, so the Tab press is not
        // handled a second time.
        return false;
    }

    internal static void CancelPostfix() =>
        _controller?.Cancel("chat closed or input submitted");

    /// <summary>
    /// Cancels only when this is the active chat instance and it no longer has focus.
    /// </summary>
    internal static void ChatUpdatePostfix(Chat __instance)
    {
        if (ReferenceEquals(Chat.instance, __instance) && !__instance.HasFocus())
            _controller?.Cancel("chat lost focus");
    }
}
