using UnityEngine;

/// <summary>
/// The system clipboard's text.
/// </summary>
public static class ClipboardHelper
{
    public static string ClipBoard
    {
        get { return GUIUtility.systemCopyBuffer; }
        set { GUIUtility.systemCopyBuffer = value; }
    }
}
