/*
 * Reassembles packets from an asynchronous read loop. readSocket starts one BeginReceive at a
 * time, ReceiveCallback appends what arrived to buffer_read, and doRead, readHead and onreadPKG
 * cut complete packets out by the body length in the header. Each complete packet goes to the
 * SocketStatu that ParaSocket holds under the same socket name. The caller must call readSocket
 * again after each callback.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using AssemblyCSharp;

namespace Cyratra
{
    public class SocketReader
    {
        public delegate void OnEmpty();

        public delegate void OnReadErr();

        public event OnEmpty OnEmptyEvent;

        public event OnReadErr OnReadErrEvent;

        protected string socketName;

        private Socket target;

        /// <summary>
        /// Bytes the next readSocket asks for: the header size at first, the body length after
        /// readHead, or what is still missing.
        /// </summary>
        protected int len_read = SocketPackage.len_head; //当次读取长度

        protected byte[] buffer_read;

        protected bool is_alive = true;

        /// <summary>
        /// True when no receive is pending; readSocket starts no other receive until a callback or
        /// a later step sets it back.
        /// </summary>
        protected bool is_loop_end = true;

        protected int len_head = 5;

        protected int len_body;

        protected int len_pkg;

        private bool reading = false; //是否在读取头部数据

        /// <summary>
        /// Captured once from len_read on the first chunk; reading is never reset, so this keeps
        /// that first value, and body completeness is left to doRead.
        /// </summary>
        private int tarLen = 0;

        public SocketReader(string skName)
        {
            socketName = skName;
            len_head = SocketPackage.len_head;
        }

        public void readSocket(Socket client)
        {
            if (!is_alive)
            {
                return;
            }

            if (!is_loop_end)
            {
                return;
            }
            is_loop_end = false;
            target = client;
            byte[] buffers = new byte[len_read];
            Debuger.LogError("这次需要获取的长度：" + len_read);
            client.BeginReceive(buffers, 0, len_read, SocketFlags.None, ReceiveCallback, buffers);
        }

        public void ReceiveCallback(IAsyncResult ar)
        {
            if (!is_alive)
            {
                return;
            }
            byte[] buffer = ar.AsyncState as byte[];
            if (target != null)
            {
                int result;
                try
                {
                    result = target.EndReceive(ar);
                }
                catch (Exception)
                {
                    is_loop_end = true;
                    if (OnReadErrEvent != null)
                        OnReadErrEvent();
                    return;
                }
                // Zero bytes means the peer closed; the loop just stops, without raising
                // OnReadErrEvent.
                if (result == 0)
                {
                    is_loop_end = true;
                    return;
                }
                byte[] tempBuffer = new byte[result];
                System.Array.Copy(buffer, tempBuffer, result);
                buffer_read = UtilArray.comBinArr(buffer_read, tempBuffer);
                if (!reading)
                {
                    tarLen = len_read;
                    reading = true;
                }
                // Example: asking for 10 and getting 6 leaves len_read at 4 for the next
                // readSocket call.
                if (buffer_read.Length < tarLen)
                {
                    int remain = tarLen - buffer_read.Length;
                    len_read = remain;
                    is_loop_end = true;
                    return;
                }
            }
            doRead();
        }

        protected void doRead()
        {
            // Waits until a whole header is buffered; a len_body of 0 means the header has not
            // been parsed yet.
            if (buffer_read.Length < len_head)
            {
                is_loop_end = true;
                return;
            }
            if (len_body == 0)
            {
                readHead();
            }
            // Example: a 20-byte body gives len_pkg 30, so with 18 bytes buffered it waits for
            // more.
            if (buffer_read.Length < len_pkg)
            {
                is_loop_end = true;
                return;
            }
            onreadPKG();
        }

        protected void readHead()
        {
            len_body = (int)UtilArray.readUInt32(buffer_read, SocketPackage.idx_len);
            len_pkg = len_head + len_body;
            // The next receive asks for the whole body length, even when part of it is already
            // buffered.
            len_read = len_body;
            Debuger.LogError("包体大小："+len_body);
        }

        protected void onreadPKG()
        {
            byte[] pkgBin = new byte[len_pkg];
            System.Array.Copy(buffer_read, pkgBin, len_pkg);
            // The packet goes to the named socket's queue, where ParaSocket hands it to Lua.
            SocketStatu statu = ParaSocket.instance != null ? ParaSocket.instance.getStatue(socketName) : null;
            // Without a matching SocketStatu the packet is dropped.
            if (statu != null)
            {
                lock (statu.ListBuffer)
                {
                    statu.ListBuffer.Enqueue(pkgBin);
                }
            }
            int tl = buffer_read.Length - len_pkg;
            byte[] newbuffer = null;
            // Bytes past this packet belong to the next one, so state is reset and doRead runs
            // again, letting one receive yield several packets. Example: 45 bytes with len_pkg 30
            // leave 15.
            if (tl > 0)
            {
                newbuffer = new byte[tl];
                System.Array.Copy(buffer_read, len_pkg, newbuffer, 0, tl);
                buffer_read = newbuffer;
				initData();
                doRead();
            }
            else
            {
                initData();
                buffer_read = null;
                is_loop_end = true;
            }
        }

        private void initData()
        {
            len_head = SocketPackage.len_head;
            len_body = 0;
            len_pkg = 0;
            len_read = len_head;
        }
    }
}
