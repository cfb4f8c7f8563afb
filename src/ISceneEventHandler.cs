/*
 * Starts coroutines and reports whether a scene, given by name, loaded or failed.
 */
using System.Collections;
using UnityEngine;

public interface ISceneEventHandler
{
    Coroutine StartCoroutine(IEnumerator coroutine);
    void OnSceneError(string sceneName);
    void OnSceneLoaded(string sceneName);
}
