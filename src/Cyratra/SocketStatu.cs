/*
 * Holds one named connection's incoming packet queue and connection flags. It dispatches each
 * queued packet to the Lua function onSocket with its command id, body and socket name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Net.Sockets;
using LuaInterface;
using LuaFramework;
using AssemblyCSharp;

namespace Cyratra
{
    public class SocketStatu
    {
        //队列
        public Queue<byte[]> ListBuffer = new Queue<byte[]>();
        public string socketName;
        /// <summary>
        /// Set along with is_connect by SocketClient whenever the connection opens or closes.
        /// </summary>
        public bool is_connect_change = false;
        public bool is_connect = false;

        public SocketStatu(string skName)
        {
            socketName = skName;
        }

        //开始进行消耗队列里面获取到的消息
        public void HandleDecodeData()
        {
            // The unlocked count check only skips the lock when the queue is empty. Decode runs
            // while the lock is held, so receivers wait until the drain finishes.
            if (ListBuffer != null && ListBuffer.Count > 0)
            {
                lock (ListBuffer)
                {
                    while (ListBuffer.Count > 0)
                    {
                        byte[] buffer = ListBuffer.Dequeue();
                        if (buffer != null && buffer.Length > 0)
                        {
                            Decode(buffer);
                        }
                    }
                }
            }
        }

        public void Decode(byte[] buffer)
        {
            uint cmdId = 0;

            try
            {
                SocketPackage package = new SocketPackage();
                package.readBuffer(buffer);
                cmdId = package.cmdID;

                LuaByteBuffer dataBuffer = new LuaByteBuffer(package.getProtoBufBytes());
                LuaManager.Instance.CallFunction("onSocket", new object[] { package.cmdID.ToString(), dataBuffer, socketName });
            }
            catch (Exception e)
            {
                // A decode or Lua error stops all sockets and shows a dialog whose callback quits
                // the application; cmdId is still 0 in the log if parsing failed first.
                ParaSocket.instance.StopAllSocket(false);
                WindowManager.Instance.ShowWaringDialog("获取服务器消息错误",()=> {Application.Quit();});
                Debug.LogError("cmdId:" + cmdId + "    获取Handler失败:" + e);
            }
        }
    }
}
