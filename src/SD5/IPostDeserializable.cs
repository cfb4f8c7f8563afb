/*
 * Interface with a single PostDeserialize method that takes a Unity GameObject.
 */
using UnityEngine;

namespace SD5
{
    public interface IPostDeserializable
    {
        void PostDeserialize(GameObject obj);
    }
}
