/*
 * Converts between objects and byte arrays with protobuf-net through a MemoryStream. encode
 * serializes any type, and on failure it logs the error and returns null. decode builds the
 * class's type parameter T, and on failure it logs, shows a warning dialog whose callback reloads
 * the game, and returns default(T).
 */
using System;
using UnityEngine;
using System.IO;

namespace AssemblyCSharp {

    

    public class UtilProtobuf<T>
    {

        /// <summary>
        /// T0 is independent of the class's T, so any model can be encoded through any
        /// instantiation of the class.
        /// </summary>
        public static byte[] encode<T0>(T0 model)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    ProtoBuf.Serializer.Serialize(ms, model);
                    byte[] bytes = new byte[ms.Length];
                    // The stream must be rewound after writing; otherwise Read starts at the end
                    // and copies nothing.
                    ms.Position = 0;
                    ms.Read(bytes, 0, bytes.Length);
                    return bytes;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return null;
            }
        }

        public static T decode(byte[] msg   )
        {
            try
            {

                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(msg, 0, msg.Length);
                    // The stream is rewound so Deserialize reads the message from its first byte.
                    ms.Position = 0;
                    return ProtoBuf.Serializer.Deserialize<T>(ms);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("消息反序列化成对象失败:" + e.Message + "数据长度：" + msg.Length);
                WindowManager.Instance.ShowWaringDialog("获取游戏消息失败，请重新进入游戏", ()=> {
                    AppMgr.Instance.ReloadGame();
                });

                return default(T);
            }
        }

    }
       
}
