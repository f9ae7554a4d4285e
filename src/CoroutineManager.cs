using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for plain classes on a hidden object kept across scenes.
/// </summary>
public static class CoroutineManager
{
    static CoroutineManagerMonoBehaviour runner;

    public static Coroutine StartCoroutine(IEnumerator routine)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("CoroutineManager");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<CoroutineManagerMonoBehaviour>();
        }
        return runner.StartCoroutine(routine);
    }
}
