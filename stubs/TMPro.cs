// Stand-in for TextMeshPro's input field (TMPro), part of the engine's UI, which is not here: the
// members the plug-in calls, plus DeactivateInputField for the host.
namespace TMPro;

public class TMP_InputField
{
    public string text { get; set; } = string.Empty;
    public int caretPosition { get; set; }
    public int selectionAnchorPosition { get; set; }
    public int selectionFocusPosition { get; set; }
    public bool isFocused { get; private set; }

    public void ActivateInputField() => isFocused = true;
    public void DeactivateInputField() => isFocused = false;
}
