/*
 * A Unity component that serves as the singleton hub for named socket connections. It creates
 * clients through SocketListMgr and keeps one SocketStatu per socket name. On every FixedUpdate it
 * polls each status to raise connect or disconnect events and to process decoded data. Awake
 * subscribes forwarders that pass these events to Lua through LuaManager. Protocol handler entries
 * are stored in SocketConfig by socket name and command ID, while handler objects come from
 * HandlerFactory.
 */
using System.Collections.Generic;
using System.Reflection;
using LuaFramework;
using UnityEngine;
using Cyratra;

/// <summary>
/// socket底层管理
/// </summary>
public class ParaSocket : MonoBehaviour
{
    public delegate void OnConnet();
    public delegate void OnDisConnet(string socketName,bool initiative);
    /// <summary>
    /// Assembly that defines this component's runtime type, captured in Awake.
    /// </summary>
    public Assembly assembly;
    //protocol handler fatory
    private HandlerFactory handlerFactory = new HandlerFactory();

    //socket管理类
    private SocketListMgr SocketListManager = new SocketListMgr();

    //socket配置类
    private SocketConfig SocketConfigMgr = new SocketConfig();

    //socket状态链表
    List<SocketStatu> SocketStatuList = new List<SocketStatu>();
    //主动断开连接
    public bool initiative = true;

    /// <summary>
    /// Raised from UpdateClient when a polled status changes to connected; Awake subscribes
    /// ConnetEvent so Lua receives Cmd.ONCONNECTEVENT.
    /// </summary>
    public event OnConnet OnConnetEvent;
    public event OnDisConnet OnDisConnetEvent;
    private static ParaSocket m_instance = null;
    public static ParaSocket instance
    {
        get { return m_instance; }
        private set { m_instance = value; }
    }

    /// <summary>
    /// The singleton is set before AddParaSocketEvent, because that method subscribes through
    /// instance rather than this.
    /// </summary>
    public void Awake()
    {
        instance = this;
        assembly = Assembly.GetAssembly(this.GetType());
        AddParaSocketEvent();
    }

    public void ConnetEvent()
    {
        LuaManager.Instance.DispatchLuaEvent(Cmd.ONCONNECTEVENT);
    }
    public void DisConnetEvent(string name,bool _initiative)
    {
        LuaManager.Instance.DispatchLuaEvent(Cmd.ONDISCONNETEVENT, name, _initiative);
    }
    protected void AddParaSocketEvent()
    {
        instance.OnConnetEvent += ConnetEvent;
        instance.OnDisConnetEvent += DisConnetEvent;
    }
    protected void RemoveParaSocketEvent()
    {
        instance.OnConnetEvent -= ConnetEvent;
        instance.OnDisConnetEvent -= DisConnetEvent;
    }
    /// <summary>
    /// Adds a status only when none with this name exists, so repeated StartConnect calls share one
    /// status per socket name.
    /// </summary>
    public void addStatu(string socketName)
    {
        for (int i = 0; i < SocketStatuList.Count; i++)
        {
            if (SocketStatuList[i].socketName == socketName)
            {
                return;
            }
        }
        SocketStatuList.Add(new SocketStatu(socketName));
    }

    /// <summary>
    /// Linear search by name that returns the first match, or null when no status has that name.
    /// </summary>
    public SocketStatu getStatue(string socketName)
    {

        int len = SocketStatuList.Count;
        for (int i = 0; i < len; i++)
        {
            SocketStatu statu = SocketStatuList[i];
            if (statu.socketName == socketName)
            {
                return statu;
            }
        }
        return null;
    }

    public void RemoveStatue(string socketName)
    {
        SocketStatu statu = this.getStatue(socketName);
        if (statu != null)
        {
            SocketStatuList.Remove(statu);
        }
    }

    public SocketClient getClient(string socketName)
    {
        if(null == SocketListManager)
            return null;
        return SocketListManager.getClientByName(socketName);
    }

    /// <summary>
    /// An existing client with this name is simply reconnected, and ip, port and path are ignored.
    /// For a new name, the status is created first so the new client is bound to the same
    /// SocketStatu object that FixedUpdate polls.
    /// </summary>
    public void StartConnect(string socketName, string ip, int port,string path = "")
    {
        SocketClient client = getClient(socketName);
        if(null == client)
        {
            SocketInfo info = new SocketInfo(socketName, ip, port,path);
            addStatu(socketName);
            client = SocketListManager.addSocket(socketName, info, getStatue(socketName));
        }
        client.connect();
    }

    public void StopConnect(string socketname)
    {
        unregisterHandler(socketname);
        SocketListManager.removeSocket(socketname);
    }

    /// <summary>
    /// 除了是当前连接，其他都断开
    /// </summary>
    /// <param name="socketname"></param>
    public void StopAllSocketAdditionThis(string socketname)
    {
        // Names are collected first because StopConnect removes entries from arrSocket, which
        // would shift indexes during the scan. For example, with [A, B, C] and B kept, names
        // becomes [A, C] and both are then stopped.
        int length = SocketListManager.arrSocket.Count;
        List<string> names = new List<string>();

        for (int i = 0; i < length; i++)
        {
            SocketClient client = SocketListManager.arrSocket[i];
            if (client != null && client.info != null && client.info.socketName != socketname)
            {
                names.Add(client.info.socketName);
            }
        }
        foreach (var item in names)
        {
            StopConnect(item);
        }
    }

    /// <summary>
    /// The flag is stored before the sockets are removed, and later disconnect events in
    /// UpdateClient pass it to Lua. Only this method writes it, so the value stays until the next
    /// call.
    /// </summary>
    public void StopAllSocket(bool _initiative)
    {
        initiative = _initiative;
        SocketListManager.removeAllSocket();
    }

    public HandlerInfo getHandlerInfoByName(string className)
    {
        return SocketConfigMgr.getHandlerInfoByName(className);
    }

    /// <summary>
    /// Returns the first configured handler that matches both the socket name and cmdID, or null
    /// when there is none.
    /// </summary>
    public HandlerInfo getHandlerInfo(string socketName, uint cmdID)
    {

        int len = SocketConfigMgr.handlers.Count;
        for (int i = 0; i < len; i++)
        {
            HandlerInfo handlerInfo = SocketConfigMgr.handlers[i];
            if (handlerInfo.socketName == socketName)
            {
                if (handlerInfo.cmdID == cmdID)
                {
                    return handlerInfo;
                }
            }
        }
        return null;
    }


    public HandlerBase getHandler(string handlerClass)
    {
        return handlerFactory.getHandler(handlerClass);
    }

    public HandlerBase getHandler(string socketName, uint cmdID)
    {
        return handlerFactory.getHandlerByCMDID(socketName, cmdID);
    }

    public void registerHandler(string socketName, uint cmdID, string nameSpace, string className)
    {
        SocketConfigMgr.addHandler(socketName, cmdID, nameSpace, className);
    }

    public void unregisterHandler(string socketName)
    {
        SocketConfigMgr.RemoveHandler(socketName);
    }
    /// <summary>
    /// Drops the handler entries of every socket, unlike unregisterHandler, which removes only one
    /// socket's entries.
    /// </summary>
    public void unRegisterAllHandler()
    {
        SocketConfigMgr.handlers.Clear();
    }
    /// <summary>
    /// The change flag is cleared before the event is raised, so each transition is reported once.
    /// A disconnect returns early and skips decoding on that call; in every other case,
    /// HandleDecodeData runs on each poll.
    /// </summary>
    public void UpdateClient(SocketStatu Statuclient)
    {
        if (Statuclient.is_connect_change)
        {
            Statuclient.is_connect_change = false;
            if (Statuclient.is_connect)
            {

                if (OnConnetEvent != null)
                    OnConnetEvent();
            }
            else
            {
                if (OnDisConnetEvent != null)
                    OnDisConnetEvent(Statuclient.socketName, initiative);
                // Dropping the status stops further polling of this socket; it stays for a new
                // client that StartConnect has meanwhile tied to it. Inside the FixedUpdate loop,
                // the next entry shifts into this index and is not visited until the next frame.
                if (getClient(Statuclient.socketName) == null)
                    RemoveStatue(Statuclient.socketName);
                return;
            }
        }
        Statuclient?.HandleDecodeData();
    }
    public void FixedUpdate()
    {
        // Count is read again on every pass because UpdateClient can remove the current status
        // from the list.
        for (int i = 0; i < SocketStatuList.Count; i++)
        {
            if (SocketStatuList[i] != null)
            {
                UpdateClient(SocketStatuList[i]);
            }
        }
    }

    /// <summary>
    /// Unsubscribes the Lua forwarders and removes every socket when the component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        Debuger.Log(name + " : OnDestroy");
        RemoveParaSocketEvent();
        SocketListManager.removeAllSocket();
    }
}
