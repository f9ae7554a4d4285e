/*
 * Caches window prefabs under "dir/name": a pooled live prefab answers at once, otherwise ResMgr
 * loads by name alone and the result, or the Resources asset at the key path, is pooled and passed
 * on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Window prefabs, loaded once through ResMgr (else Resources "dir/name") and pooled until unloaded.
/// </summary>
public static class ResManager
{
    public static readonly Dictionary<string, GameObject> Pool = new Dictionary<string, GameObject>();

    public static void LoadPrefabByDir(string dir, string name, Action<GameObject> callback)
    {
        string key = dir + "/" + name;
        if (Pool.TryGetValue(key, out GameObject prefab) && prefab != null)
        {
            callback(prefab);
            return;
        }
        ResMgr.Instance.Load(name, obj =>
        {
            // When both fail, null is pooled and passed on; the next call loads again, since a
            // null entry fails the check above.
            prefab = obj as GameObject ?? Resources.Load(key, typeof(GameObject)) as GameObject;
            Pool[key] = prefab;
            callback(prefab);
        }, typeof(GameObject));
    }

    public static void UnLoadFromPool(string dir, string name)
    {
        Pool.Remove(dir + "/" + name);
    }
}
