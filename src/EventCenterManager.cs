using System;
using System.Collections.Generic;

/// <summary>
/// Named events with one object argument, used by the window manager.
/// </summary>
public class EventCenterManager : BaseComponent<EventCenterManager>
{
    readonly Dictionary<string, Action<object>> handlers = new Dictionary<string, Action<object>>();

    public void AddListener(string name, Action<object> handler)
    {
        handlers.TryGetValue(name, out Action<object> h);
        handlers[name] = h + handler;
    }

    public void Trigger(string name, object arg)
    {
        if (handlers.TryGetValue(name, out Action<object> h)) h?.Invoke(arg);
    }
}
