/*
 * Keeps the serializable list of handler registrations, each tying a socket name and command id to
 * a handler type given by namespace and class name. addHandler ignores a pair that is already
 * present, so the first registration wins. RemoveHandler drops every entry for one socket.
 */
using System;
using System.Collections.Generic;

namespace Cyratra
{
	[Serializable]
	public class HandlerInfo
	{
		public string  socketName;
		public string  nameSpace;
		public string  className;
		public uint  cmdID;
	};
	[Serializable]
    public class SocketConfig
    {
        public List<HandlerInfo> handlers = new List<HandlerInfo>();

        public void addHandler(string socketName, uint cmdID, string nameSpace, string className)
		{
			foreach(HandlerInfo hf in handlers){
				if(hf.socketName == socketName && hf.cmdID == cmdID){
					return;
				}
			}
			HandlerInfo hi = new HandlerInfo();
			hi.socketName = socketName;
			hi.cmdID = cmdID;
			hi.nameSpace = nameSpace;
			hi.className = className;
			handlers.Add(hi);
		}

		public HandlerInfo getHandlerInfoByName(  string className)
		{
			int len = handlers.Count;
			
			for(int i = 0;i < len ;i++)
			{
				var hf = handlers[i];

				// When a class name is registered for several sockets, only the earliest entry is
				// returned.
				if(hf.className == className)
				{
					return hf;
				}
			}

			return null;
		}
		
		public void RemoveHandler(string socketName)
		{
			// The loop walks backwards so that removing an entry never shifts an index still to be
			// visited.
			for(int i = handlers.Count - 1;i >= 0 ;i--)
			{
				if(handlers[i].socketName == socketName)
				{
					handlers.Remove(handlers[i]);
				}
			}
		}

    };
}
