// Stand-in for tolua's LuaFileUtils (LuaInterface), written from this project's callers: finds the Lua
// files that require and LuaState.DoFile run.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LuaInterface
{
    public class LuaFileUtils
    {
        /// <summary>Folder of the Lua sources read from disk; null means Engine.AssetsPath/Lua.</summary>
        public static string LuaDir;
        protected static LuaFileUtils instance;
        public static LuaFileUtils Instance => instance ?? (instance = new LuaFileUtils());

        /// <summary>True: read from the search bundles; false: from LuaDir.</summary>
        public bool beZip;
        protected Dictionary<string, AssetBundle> zipMap = new Dictionary<string, AssetBundle>();

        /// <summary>Registers a bundle: "lua" holds the top folder's files, "lua_a_b" those of a/b.</summary>
        public void AddSearchBundle(string name, AssetBundle bundle) => zipMap[name] = bundle;

        /// <summary>The bytes of a script ("a/b" or "a/b.lua"), or null.</summary>
        public virtual byte[] ReadFile(string fileName)
        {
            if (!fileName.EndsWith(".lua")) fileName += ".lua";
            if (beZip)
            {
                int i = fileName.LastIndexOf('/');
                zipMap.TryGetValue(i < 0 ? "lua" : "lua_" + fileName.Substring(0, i).Replace('/', '_').ToLower(), out AssetBundle b);
                return b?.LoadAsset<TextAsset>(fileName.Substring(i + 1) + ".bytes")?.bytes;
            }
            string path = Path.Combine(LuaDir ?? Path.Combine(Engine.AssetsPath, "Lua"), fileName);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}
