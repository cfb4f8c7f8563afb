/*
 * Gradient direction (four options) and mode (Global or Local) enums, values from 0.
 */
namespace UnityEngine.UI.Extensions
{
    public enum GradientDir
    {
        Vertical,
        Horizontal,
        DiagonalLeftToRight,
        DiagonalRightToLeft
    }

    public enum GradientMode
    {
        Global,
        Local
    }
}
