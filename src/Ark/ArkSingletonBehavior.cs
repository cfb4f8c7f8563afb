/*
 * Gives each component type T one shared static instance, created through ArkObject.AddComponent
 * on first request. Inst and EnsureExist use the same cached field, so whichever runs first
 * creates the instance and later calls reuse it.
 */
using UnityEngine;


namespace Ark
{
// ============================================================================
public class ArkSingletonBehavior<T> : MonoBehaviour where T : Component
{
    // ========================================================================
    // Static Properties
    // ========================================================================
    private static T inst;

    public static T Inst
    {
        get
        {
            // Static fields exist once per closed generic type, so each T keeps its own cached
            // instance.
            if ( inst == null)
                inst = ArkObject.AddComponent<T>();
            
            return inst;
        }
    }

    // ========================================================================
    // Static Methods
    // ========================================================================
    public static bool EnsureExist()
    {
        if ( inst == null)
        {
            inst = ArkObject.AddComponent<T>();
            // The result tells the caller whether an instance already existed: false when it had
            // to be created here, true otherwise.
            return false;
        }
        else
        {
            return true;
        }
    }
}


// ----------------------------------------------------------------------------
} // end of namespace Ark
