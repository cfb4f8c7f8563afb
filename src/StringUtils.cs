using System.Text;

/// <summary>
/// One shared StringBuilder for building short strings without new allocations; call Clear
/// before use.
/// </summary>
public static class StringUtils
{
    public static readonly StringBuilder StringBuilder = new StringBuilder(64);

    public static void Clear()
    {
        StringBuilder.Length = 0;
    }
}
