/*
 * Supplies Lua source bytes to the LuaInterface loader from AssetBundles when debug mode is off.
 * AddLuaDataBundle reads a bundle file from the data path if one exists, and otherwise a "lua"
 * TextAsset from Resources. Both routes hand the raw bytes to initBundle. IInitBundle then fills
 * luaDataBundle over several frames, decrypting entries, overlays the files listed in the patch
 * manifest and finally runs the stored callback. ReadFile answers only from that dictionary, so a
 * lookup made before the callback can return null.
 */
namespace LuaFramework
{
    using LuaInterface;
    using System.IO;
    using UnityEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.Networking;

    public class LuaLoader : LuaFileUtils
    {
        /// <summary>
        /// Registers itself as the shared instance. In debug mode beZip is false and ReadFile
        /// defers to the base loader.
        /// </summary>
        public LuaLoader()
        {
            instance = this;
            beZip = !AppConst.LuaDebugMode;
        }

        public void AddBundle(string bundleName)
        {
            string fileName = GameSetting.DataPath + bundleName.ToLower();
            if (File.Exists(fileName))
            {
                AssetBundle bundle = AssetBundle.LoadFromMemory(File.ReadAllBytes(fileName));
                if (bundle != null)
                {
                    bundle.GetAllAssetNames();
                    // For example "lua/lua_ui.unity3d" is registered as "lua_ui".
                    bundleName = bundleName.Replace("lua/", "").Replace(".unity3d", "");
                    AddSearchBundle(bundleName.ToLower(), bundle);
                }
            }
        }

        public void AddLuaDataBundle(string bundleName, Action cb)
        {
            // Each call replaces the previous callback and empties the table, so a reload starts
            // from nothing.
            luaBundleCallback = cb;
            luaDataBundle.Clear();
            // 先判断外部的CDN目录下有没有，
            // 如果有就从外部加载
            if (File.Exists(GameSetting.DataPath + bundleName.ToLower()))
            {
                string url = "file:///" + GameSetting.DataPath + bundleName.ToLower();
                Debuger.Log("从外部加载 Lua data url is:" + url);
                CoroutineManager.StartCoroutine(LoadExLuaBundle(url));
            }
            else
            {
                CoroutineManager.StartCoroutine(loadAsync());
            }
        }

        private IEnumerator LoadExLuaBundle(string url)
        {
            var www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();

            // On an error the player gets a dialog whose confirm quits the application, and the
            // callback is not invoked on this path.
            if (www.isDone)
            {
                if (string.IsNullOrEmpty(www.error))
                {
                    initBundle(www.downloadHandler.data);
                }
                else
                {
                    WindowManager.Instance.ShowWaringDialog("游戏加载错误，请重新启动游戏。", () =>
                    {
                        Application.Quit();
                    });
                    Debug.LogError("LoadExLuaBundle  Errpr : " + www.error);
                }
            }
            www.Dispose();
        }

        private void bundleFinish()
        {
            if (luaBundleCallback != null)
            {
                luaBundleCallback();
            }
        }

        private IEnumerator loadAsync()
        {
            // The request is polled every 0.1 s rather than every frame.
            yield return new WaitForSeconds(0.2f);
            ResourceRequest req = Resources.LoadAsync<TextAsset>("lua");
            while (!req.isDone)
            {
                yield return new WaitForSeconds(0.1f);
            }
            byte[] bytes = (req.asset as TextAsset).bytes;
            initBundle(bytes);
            // The bytes have already been passed to initBundle, which loaded the bundle from them,
            // so the TextAsset is released.
            Resources.UnloadAsset(req.asset);
            yield return 0;
        }

        private IEnumerator IInitBundle(AssetBundle bundle)
        {
            string[] name = bundle.GetAllAssetNames();
            string allnames = "";
            for (int i = 0; i < name.Length; i++)
            {
                // Example trace: "assets/lua/ui/main.lua.bytes" becomes "ui.main.lua", the same
                // form ReadFile looks up.
                string fileName = name[i];
                fileName = fileName.Replace(".bytes", "");
                fileName = fileName.Replace("assets/lua/", "");

                fileName = fileName.Replace("/", ".");
                fileName = fileName.ToLower();
                TextAsset txt = bundle.LoadAsset<TextAsset>(name[i]);

                allnames += name[i] + "\n";

                // The first asset with a given key wins, and later duplicates are only logged.
                if (!luaDataBundle.ContainsKey(fileName))
                {
                    byte[] data = txt.bytes;

                    if (ZFileUtil.IsFileEncrypt(data))
                    {
                        data = ZFileUtil.Decrypt(data);
                    }

                    luaDataBundle.Add(fileName, data);
                }
                else
                {
                    Debug.Log("有重复的lua文件名" + fileName);
                }

                // 隔20次让出一下cpu
                if ((i % 20) == 0)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            Resources.UnloadUnusedAssets();
            // Unload(true) also unloads the assets loaded from the bundle, leaving the dictionary
            // as the holder of the Lua data.
            bundle.Unload(true);

            string patchFile = GameSetting.LuaPatchFolder + "luaPatch.pls";
            if (File.Exists(patchFile))
            {
                // The manifest lists paths relative to LuaPatchFolder. Only ".lua" entries that
                // exist on disk are applied.
                LuaPatchVo vo = new LuaPatchVo(File.ReadAllText(patchFile), true);
                List<string> patchLs = vo.GetFileLs();

                for (int i = 0; i < patchLs.Count; i++)
                {
                    string fileName = GameSetting.LuaPatchFolder + patchLs[i];

                    if (Path.GetExtension(fileName) != ".lua")
                        continue;


                    if (File.Exists(fileName))
                    {
                        // A patch entry "ui/main.lua" becomes key "ui.main.lua", matching the
                        // bundle entry it replaces, or adding a new one.
                        string key = fileName.Replace(GameSetting.LuaPatchFolder, "");
                        key = key.Replace("assets/lua/", "");

                        key = key.Replace("/", ".");
                        key = key.ToLower();

                        if (luaDataBundle.ContainsKey(key))
                        {
                            // 打补丁,就是替换和添加，所以Remove掉原来的
                            luaDataBundle.Remove(key);
                        }

                        byte[] data = File.ReadAllBytes(fileName);

                        if (ZFileUtil.IsFileEncrypt(data))
                        {
                            data = ZFileUtil.Decrypt(data);
                        }

                        luaDataBundle.Add(key, data);
                    }
                }
            }
            yield return 0;
            // The callback runs only after both the bundle entries and the patches are in the
            // table.
            bundleFinish();
        }

        private void initBundle(byte[] bytes)
        {
            try
            {

                AssetBundle bundle = AssetBundle.LoadFromMemory(bytes);
                // An unreadable bundle loads as null and takes the error path below.
                if (bundle == null)
                    throw new InvalidDataException("Lua Bundle 无法读取");
                // The catch covers only loading the bundle and starting the coroutine, since the
                // coroutine's later steps run outside this try.
                CoroutineManager.StartCoroutine(IInitBundle(bundle));

            }
            catch (Exception e)
            {
                WindowManager.Instance.ShowWaringDialog("游戏加载错误，请重新启动游戏。", () =>
                {
                    Application.Quit();
                });
                Debug.LogError("初始化 Lua Bundle 错误：" + e);
            }
        }

        public override byte[] ReadFile(string fileName)
        {
            if (AppConst.LuaDebugMode)
            {
                return base.ReadFile(fileName);
            }


            // Normalizes "UI/Main" or "ui/main.lua" to "ui.main.lua" so it matches the keys built
            // in IInitBundle.
            if (!fileName.EndsWith(".lua"))
            {
                fileName += ".lua";
            }

            fileName = fileName.Replace("/", ".");
            fileName = fileName.ToLower();

            byte[] bytes = null;
            // An unknown name yields null rather than throwing.
            luaDataBundle.TryGetValue(fileName, out bytes);
            return bytes;

        }

        private ResMgr m_resMgr;

        /// <summary>
        /// Set by AddLuaDataBundle and invoked once per completed load.
        /// </summary>
        private System.Action luaBundleCallback;

        /// <summary>
        /// Keys are dotted, lower-case paths ending in ".lua". Values are already-decrypted script
        /// bytes.
        /// </summary>
        private Dictionary<string, byte[]> luaDataBundle = new Dictionary<string, byte[]>();
    }
}
