/*
 * Keeps one combined delegate per event name: Add and Remove combine and split it, and Invoke
 * walks its invocation list, handing each handler to a typed caller. Removing during that walk is
 * allowed because GetInvocationList returns a fresh array.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Global named events. Handlers whose owner component has been destroyed are dropped when reached.
/// </summary>
public static class EventDispatcher
{
    static readonly Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();

    public static void AddEventListener(string name, Action handler) { Add(name, handler); }
    public static void AddEventListener<T>(string name, Action<T> handler) { Add(name, handler); }
    public static void RemoveEventListener(string name, Action handler) { Remove(name, handler); }
    public static void RemoveEventListener<T>(string name, Action<T> handler) { Remove(name, handler); }

    public static void Dispatch(string name)
    {
        // Only plain Action handlers run; Action<T> handlers under the same name are skipped.
        Invoke(name, h => (h as Action)?.Invoke());
    }

    public static void Dispatch<T>(string name, T arg)
    {
        Invoke(name, h =>
        {
            // For reference types an Action<object> handler already passes this test through
            // variance; the else branch serves value types, e.g. T int, where the argument is
            // boxed.
            if (h is Action<T> a) a(arg);
            else (h as Action<object>)?.Invoke(arg);
        });
    }

    static void Add(string name, Delegate handler)
    {
        listeners.TryGetValue(name, out Delegate d);
        listeners[name] = Delegate.Combine(d, handler);
    }

    static void Remove(string name, Delegate handler)
    {
        if (listeners.TryGetValue(name, out Delegate d))
            listeners[name] = Delegate.Remove(d, handler);
    }

    static void Invoke(string name, Action<Delegate> call)
    {
        if (!listeners.TryGetValue(name, out Delegate d) || d == null) return;
        foreach (Delegate h in d.GetInvocationList())
        {
            if (h.Target is UnityEngine.Object o && o == null) Remove(name, h);
            else call(h);
        }
    }
}
