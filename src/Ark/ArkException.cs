/*
 * Exception type that always puts "[ArkDebug.Error] " in front of its message, so these errors
 * stand out in logs.
 */
using System;


namespace Ark
{
// ============================================================================
public class ArkException : Exception
{
    public ArkException (string msg) : base ("[ArkDebug.Error] " + msg)
    {
    }
}

// ============================================================================
} // end of namespace Ark
