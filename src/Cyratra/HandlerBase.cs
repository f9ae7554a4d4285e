/*
 * Base type for message handlers. Subclasses override execute to process a SocketPackage and
 * SendMsg to send, and socket_name picks the client that getMyClient fetches from ParaSocket.
 */
namespace Cyratra
{
	public class HandlerBase
	{
		public string socket_name ;
        public uint cmdID;

        public HandlerBase()
		{
		}

        public void dispose()
        {

        }

		public virtual object execute ( SocketPackage pkg)
		{
			return null;
		}

        public virtual void SendMsg(object pkg)
        {
            
        }
        

		protected SocketClient getMyClient()
		{
			return ParaSocket.instance.getClient(socket_name);
		}
	}
}
