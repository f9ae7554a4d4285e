/*
 * Frames and carries TCP packets whose 10-byte header holds two leading bytes, a four-byte body
 * length at offset 2 and a four-byte command id at offset 6, followed by a protobuf body.
 * SocketPackage builds outgoing packets and reads the command id and body of incoming ones.
 * SocketClient resolves the host and connects asynchronously. On success it starts a background
 * thread that reads whole packets with blocking Receive calls and enqueues them, header included,
 * into the shared SocketStatu.ListBuffer under a lock on that queue. Each send waits up to five
 * seconds. Connect, send and receive failures all end in StopSocketClient, which clears the flags,
 * closes the socket and marks the connection change on the SocketStatu.
 */
using UnityEngine;
using System;
using System.Text;
using System.Threading;
using Cyratra;
using System.Net.Sockets;
using AssemblyCSharp;
using System.IO;
using System.Net;

namespace Cyratra
{
    /// <summary>
    /// Holds one packet's bytes; cmdID mirrors the command field of the header.
    /// </summary>
    public class SocketPackage
    {
        /// <summary>
        /// With a nonzero cmdid the buffer starts as a zeroed 10-byte header ready for addProtobuf;
        /// the default 0 leaves buffer null and cmdID 0, the form used before readBuffer.
        /// </summary>
        public SocketPackage(uint cmdid = 0)
        {
            if (cmdid != 0)
            {
                cmdID = cmdid;
                buffer = new byte[len_head];
            }
        }
        /// <summary>
        /// ReceiveThread hardcodes a 10-byte header (2 + 4 + 4) and reads the same idx_len and
        /// idx_cmd offsets, so these values have to stay in step with it.
        /// </summary>
        public static int len_head = 10;
        public static int idx_len = 2;
        public static int idx_cmd = 6;

        public uint cmdID;

        public byte[] buffer;

        /// <summary>
        /// Keeps a reference to the given array and reads cmdID from offset idx_cmd via
        /// UtilArray.readUInt32, so the array must hold at least idx_cmd + 4 bytes.
        /// </summary>
        public void readBuffer(byte[] bytes)
        {
            buffer = bytes;
            cmdID = UtilArray.readUInt32(buffer, idx_cmd);
        }

        /// <summary>
        /// Returns everything after the header as a new array. A 25-byte packet gives a 15-byte
        /// body and a 10-byte one an empty array. A buffer shorter than len_head makes the length
        /// negative, and the allocation throws.
        /// </summary>
        public byte[] getProtoBufBytes()
        {
            byte[] res_buffer = new byte[buffer.Length - len_head];
            System.Array.Copy(buffer, len_head, res_buffer, 0, res_buffer.Length);
            return res_buffer;
        }

        /// <summary>
        /// BitConverter.GetBytes gives four bytes in the machine's byte order, with no conversion
        /// to network order here. UtilArray.writeByteArr then puts them into the buffer.
        /// </summary>
        public void addInt32(int val)
        {
            byte[] buffer_len = System.BitConverter.GetBytes(val);
            buffer = UtilArray.writeByteArr(buffer, buffer_len);
        }

        /// <summary>
        /// Same conversion as addInt32, then UtilArray.getArray with 0 and 2 narrows the four bytes
        /// before they are written; the int is not range-checked against 16 bits.
        /// </summary>
        public void addInt16(int val)
        {
            byte[] buffer_len = System.BitConverter.GetBytes(val);
            buffer = UtilArray.writeByteArr(buffer, UtilArray.getArray(buffer_len, 0, 2));
        }

        /// <summary>
        /// Fills the header's length and command fields, then adds the body. It relies on buffer
        /// already holding the 10-byte header from a constructor call with a nonzero cmdid. The
        /// length written is the body length alone, which is what ReceiveThread expects at idx_len
        /// before adding the header size itself.
        /// </summary>
        public void addProtobuf(byte[] bytes)
        {
            uint len = (uint)bytes.Length;
            buffer = UtilArray.writeUInt32(buffer, len, idx_len);
            buffer = UtilArray.writeUInt32(buffer, cmdID, idx_cmd);
            buffer = UtilArray.writeByteArr(buffer, bytes);
        }
    }
}

namespace Cyratra
{
    /// <summary>
    /// One TCP connection whose flags and socket are read and written from the caller's thread, the
    /// connect and send callbacks and the receive thread.
    /// </summary>
    public class SocketClient
    {
        /// <summary>
        /// Host and port to reach; InitSocketType overwrites ip with the resolved address text, and
        /// StopSocketClient sets it to null.
        /// </summary>
        public SocketInfo info;
        protected Socket client = null;

        private Thread _thread;
        /// <summary>
        /// Shared with the consumer: received packets go into its ListBuffer, and is_connect with
        /// is_connect_change report each open and close.
        /// </summary>
        public SocketStatu Statu;

        /// <summary>
        /// Gates connect against reconnecting and SendAsyncMsg against sending; it is set only
        /// after EndConnect succeeds.
        /// </summary>
        public bool ServerIsConnect;   //当前网络连接是否已连接完成
        /// <summary>
        /// Loop condition of ReceiveThread. StopSocketClient clears it so the loop ends.
        /// ReceiveThread reads it after the loop to tell a remote failure from a local stop.
        /// </summary>
        private bool ThreadFlag;        //线程是否开启标识

        /// <summary>
        /// While this is false and ThreadFlag is true, the receive loop only sleeps 1 ms per pass
        /// instead of reading.
        /// </summary>
        public bool SocketIsOpen;      //当前网络连接开启标识

        public SocketClient(SocketInfo sinfo, SocketStatu _Statu)
        {
            info = sinfo;
            _thread = null;
            ThreadFlag = false;
            Statu = _Statu;
        }

        /// <summary>
        /// Resolves info.ip via DNS and creates a socket of the first address's family, writing
        /// that address back to info.ip so connect can parse it as a literal. It runs only while no
        /// receive thread exists; otherwise client is left as it is. Example: a host whose first
        /// address is IPv6 gets an InterNetworkV6 socket.
        /// </summary>
        protected void InitSocketType()
        {
            if (_thread == null)
            {
                IPAddress[] addrList = Dns.GetHostAddresses(info.ip);
                // With no addresses an IPv4 socket is made and info.ip stays as given, so
                // IPAddress.Parse in connect then needs it to be a literal already.
                if (addrList.Length == 0)
                {
                    Debug.LogError("域名解析异常到网络链接，网络协议制是 ipv4");
                    client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                }
                else
                {
                    info.ip = addrList[0].ToString();
                    if (addrList[0].AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        Debuger.LogWarning("正常网络链接，网络协议制是 ipv6");
                        client = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
                    }
                    else
                    {
                        Debuger.LogWarning("正常网络链接，网络协议制是 ipv4");
                        client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    }
                }
            }
        }

        //客户端发起链接
        public void connect()
        {
            // Only ServerIsConnect guards this, and it turns true in StartReceive once the connect
            // has completed.
            if (ServerIsConnect)
                return;
            try
            {
                InitSocketType();    //开启连接服务
                // Parse needs a literal address, which InitSocketType normally leaves in info.ip.
                IPEndPoint ipe = new IPEndPoint(IPAddress.Parse(info.ip), info.Port);
                Debuger.Log("异步连接到服务器");
                // 100 * 1000 ms is 100 seconds per blocking Send and Receive; a Receive in the
                // receive thread that runs out throws, which ends that loop.
                client.ReceiveTimeout = 100*1000;
                client.SendTimeout = 100 * 1000;
                // The socket travels as the async state so StartReceive can call EndConnect on it.
                client.BeginConnect(ipe, StartReceive, client);
            }
            catch (System.Exception ex)
            {
                // Failures in resolving, parsing or starting the connect tear the client down at
                // once; nothing here retries.
                Debuger.LogWarning(ex);
                StopSocketClient();
            }
        }

        //连接到服务器，开始接收消息
        private void StartReceive(IAsyncResult asyncConnect)
        {
            try
            {
                Socket handler = (Socket)asyncConnect.AsyncState;
                // EndConnect throws SocketException if the connect failed, which skips straight to
                // the teardown below.
                handler.EndConnect(asyncConnect);
                // Only the first successful connect starts a reader. Flags are set before Start so
                // the thread's loop condition already holds and senders see an open connection.
                if (this._thread == null)
                {
                    // 开启线程接收数据
                    this.ServerIsConnect = true;
                    this.SocketIsOpen = true;
                    Statu.is_connect = true;
                    Statu.is_connect_change = true;
                    this.ThreadFlag = true;
                    this._thread = new Thread(new ThreadStart(ReceiveThread));
                    // A background thread does not keep the process alive on exit.
                    this._thread.IsBackground = true;
                    this._thread.Start();
                }
                Debuger.Log("异步链接网络成功");
            }
            catch (System.Net.Sockets.SocketException e)
            {
                Debuger.LogWarning(e);
                // Sets ParaSocket.instance.initiative when the singleton exists, as the send and
                // receive failure paths also do before stopping.
                if (ParaSocket.instance != null)
                    ParaSocket.instance.initiative = true;
                StopSocketClient();
            }
        }

        // 接收消息
        private void ReceiveThread()
        {
            // Each pass reads one packet: the 10-byte header, then the body it announces, then the
            // whole packet is handed to Statu.ListBuffer. Each Receive blocks up to
            // ReceiveTimeout.
            while (ThreadFlag)
            {
                // StopSocketClient sets client to null; seeing it null ends the loop.
                if (client == null)
                {
                    ThreadFlag = false;
                    break;
                }
                try
                {
                    if (SocketIsOpen)
                    {
                        //定义消息头结构:2字节 + 包体长度（int）+包体类型(int) + 包体内容（protubuff）
                        int buff_len = 0;
                        // 读包头:包总长度 + int + int
                        int head_toread_len = 2 + 4 + 4;
                        buff_len = buff_len + head_toread_len;
                        byte[] buff_head_ready = new byte[head_toread_len];

                        // Receive may return fewer bytes than asked, so the header is gathered in
                        // pieces, each copied at the offset already filled. Example: 4 bytes then
                        // 6 land at offsets 0 and 4.
                        while (head_toread_len > 0)
                        {
                            byte[] arr = new byte[10];
                            int len = 0;
                            if (head_toread_len >= arr.Length)
                            {
                                len = client.Receive(arr, arr.Length, SocketFlags.None);
                            }
                            else
                            {
                                len = client.Receive(arr, head_toread_len, SocketFlags.None);
                            }
                            if (len > 0)
                            {
                                System.Array.Copy(arr, 0, buff_head_ready, buff_head_ready.Length - head_toread_len, len);
                                head_toread_len = head_toread_len - len;
                            }
                            else
                            {
                                // Receive returning 0 means the peer closed the connection;
                                // throwing sends control to the catch, which ends the loop.
                                throw new SocketException((int)SocketError.ConnectionReset);
                            }
                        }

                        byte[] buff_ty_byte = new byte[4];
                        System.Array.Copy(buff_head_ready, SocketPackage.idx_cmd, buff_ty_byte, 0, 4);
                        // Header integers arrive in network (big-endian) byte order and are
                        // converted to host order.
                        int buff_ty = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(buff_ty_byte, 0));
                        byte[] body_toread_len_byte = new byte[4];
                        System.Array.Copy(buff_head_ready, SocketPackage.idx_len, body_toread_len_byte, 0, 4);
                        int body_toread_len = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(body_toread_len_byte, 0));

                        // Rejects negative lengths and ones that would push buff_len (10 plus the
                        // length) past int.MaxValue; the exception ends the loop like a dropped
                        // connection.
                        if (body_toread_len < 0 || body_toread_len > int.MaxValue - buff_len)
                        {
                            throw new InvalidDataException("包体长度异常:" + body_toread_len);
                        }

                        buff_len = buff_len + body_toread_len;
                        MemoryStream body_stream = new MemoryStream();
                        // The body is read in chunks of at most 1024 bytes into a MemoryStream. A
                        // 2500-byte body takes at least three Receive calls (1024, 1024, 452),
                        // more if any returns short.
                        while (body_toread_len > 0)
                        {
                            byte[] body_arr = new byte[body_toread_len > 1024 ? 1024 : body_toread_len];
                            int body_len = 0;
                            if (body_toread_len >= body_arr.Length)
                            {
                                body_len = client.Receive(body_arr, body_arr.Length, SocketFlags.None);
                            }
                            else
                            {
                                body_len = client.Receive(body_arr, body_toread_len, SocketFlags.None);
                            }
                            if (body_len > 0)
                            {
                                body_stream.Write(body_arr, 0, body_len);
                                body_toread_len = body_toread_len - body_len;
                            }
                            else
                            {
                                throw new SocketException((int)SocketError.ConnectionReset);
                            }
                        }
                        // Header and body are joined again, so the queued array is the full packet
                        // and SocketStatu.Decode strips the header itself.
                        byte[] buff_body = body_stream.ToArray();
                        byte[] buffer = new byte[buff_len];
                        System.Array.Copy(buff_head_ready, 0, buffer, 0, buff_head_ready.Length);
                        System.Array.Copy(buff_body, 0, buffer, buff_head_ready.Length, buff_body.Length);
                        // Locks the same queue object HandleDecodeData locks while draining, so
                        // enqueue and dequeue never interleave.
                        lock (Statu.ListBuffer)
                        {
                            // The package is parsed only for the log line; the raw buffer is what
                            // gets queued.
                            SocketPackage package = new SocketPackage();
                            package.readBuffer(buffer);
                            Debuger.Log("收到消息:" + package.cmdID);
                            Statu.ListBuffer.Enqueue(buffer);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // ThreadAbortException arises when StopSocketClient aborts this thread, so it
                    // is not logged; any other error is logged and leaves the loop.
                    if (!(e is System.Threading.ThreadAbortException))
                        Debug.LogWarning("ReceiveThread错误:" + e);
                    break;
                }
                // Yields briefly between packets and keeps the idle loop from spinning while
                // SocketIsOpen is false.
                Thread.Sleep(1);
            }
            // Still flagged: the connection failed under the loop; a stop from this side cleared it.
            bool passive = ThreadFlag;
            // _thread is nulled before StopSocketClient so that method does not Abort the thread
            // it is running on.
            _thread = null;
            ThreadFlag = false;
            if (passive && ParaSocket.instance != null)
                ParaSocket.instance.initiative = true;
            StopSocketClient();
        }

        //异步发送消息Buffer
        public void SendAsyncMsg(byte[] buffer)
        {
            // Sends are dropped silently unless the connection is established and still open. The
            // buffer goes out unchanged, so it must already carry its header.
            if (!ServerIsConnect)
                return;
            if (!SocketIsOpen)
                return;
            if (client != null)
            {
                try
                {
                    // If client.Connected is false the && stops before BeginSend, so nothing is
                    // sent and no timeout is flagged. Otherwise the caller blocks up to 5000 ms on
                    // the send's wait handle, and not finishing in time counts as a timeout.
                    Boolean _timeout = client.Connected && !client.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, _SendCallback, client).AsyncWaitHandle.WaitOne(5000, true);
                    if (_timeout)
                    {
                        // A timed-out send is treated as a lost connection, and the client is torn
                        // down.
                        if (ParaSocket.instance != null)
                            ParaSocket.instance.initiative = true;
                        Debuger.LogWarning("异步发送数据错误,关闭链接！！！！！！");
                        StopSocketClient();
                    }
                }
                catch (SocketException e)
                {
                    // Synchronous errors from BeginSend end the same way as a timeout.
                    Debug.LogError("异步发送数据错误Code:" + e.ErrorCode);
                    Debug.LogError("异步发送数据错误:" + e);
                    if (ParaSocket.instance != null)
                        ParaSocket.instance.initiative = true;
                    StopSocketClient();
                }
            }
        }

        //完成了发送操作
        private void _SendCallback(IAsyncResult asyncSend)
        {
            try
            {
                Socket handler = (Socket)asyncSend.AsyncState;
                // EndSend surfaces errors from the asynchronous send. Timeouts get an extra log
                // line, but every socket error stops the client.
                handler.EndSend(asyncSend);
            }
            catch (SocketException e)
            {
                SocketError er = e.SocketErrorCode;
                if (er == SocketError.TimedOut)
                {
                    Debug.LogError("发送超时");
                }
                if (ParaSocket.instance != null)
                    ParaSocket.instance.initiative = true;
                Debug.LogWarning("异步发送错误" + e);
                StopSocketClient();
            }
        }

        //关闭网络链接对象
        public void StopSocketClient()
        {
            try
            {
                if (info != null)
                {
                    Debuger.RedLog("关闭此Socket:" + info.socketName + "-" + info.ip + ":" + info.Port);
                }
                // Flags are cleared before the thread is aborted and the socket closed, so a
                // receive loop that checks them exits and SendAsyncMsg rejects new sends.
                ServerIsConnect = false;
                ThreadFlag = false;
                if (_thread != null)
                {
                    // Abort raises ThreadAbortException in the receive thread, which the catch in
                    // ReceiveThread leaves unlogged.
                    _thread.Abort();
                }
                _thread = null;
                SocketIsOpen = false; //断开读连接循环消息
                if (client != null)
                {
                    client.Close();
                }
                client = null;
                // With info null, SocketListMgr.getClientByName no longer finds this client.
                info = null;
                Statu.is_connect = false;
                // is_connect_change tells whoever watches Statu that is_connect has a new value.
                Statu.is_connect_change = true;
            }
            catch (Exception e)
            {
                // Errors during teardown are only logged; any flags already cleared stay cleared.
                Debug.LogError("关闭Socket错误: " + e);
            }
        }
    }
}
