/*
 * Keeps the list of SocketClient objects and finds, creates and stops them by the socketName in
 * each client's info.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Cyratra
{
    public class SocketListMgr
    {
        public List<SocketClient> arrSocket = new List<SocketClient>();

        /// <summary>
        /// Linear scan with no early exit, so with duplicate names the last match wins; clients
        /// whose info is null, as after StopSocketClient, are skipped.
        /// </summary>
        public SocketClient getClientByName(string socketName)
        {
            SocketClient socket = null;
            int skLen = arrSocket.Count;
            for (int i = 0; i < skLen; i++)
            {
                SocketClient client = arrSocket[i];
                if (client != null && client.info != null)
                    if(client.info.socketName == socketName)
                        socket = client;
            }
            return socket;
        }

        /// <summary>
        /// Always appends a new client, with no check for an existing one of the same name.
        /// </summary>
        public SocketClient addSocket(string socketName, SocketInfo socketInfo, SocketStatu Statu)
        {
            SocketClient socket = new SocketClient(socketInfo, Statu);
            arrSocket.Add(socket);
            return socket;
        }

        public void removeSocket(string socketName)
        {
            SocketClient socket = getClientByName(socketName);
            if (socket!=null)
            {
                socket.StopSocketClient();
                arrSocket.Remove(socket);
            }
        }

        /// <summary>
        /// Stops every client, then empties the list, including clients already stopped.
        /// </summary>
        public void removeAllSocket()
        {
            int skLen = arrSocket.Count;
            for (int i = 0; i < skLen; i++)
            {
                SocketClient client = arrSocket[i];
                if (client!=null)
                    client.StopSocketClient();
            }
            arrSocket.Clear();
        }
    }
}
