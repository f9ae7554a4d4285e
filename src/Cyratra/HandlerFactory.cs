/*
 * Builds handler objects from HandlerInfo records that ParaSocket finds either by class name or by
 * socket name plus command id. The shared getHandler joins namespace and class name, creates the
 * object by reflection from ParaSocket's assembly, and copies the socket name and command id onto
 * it. Each call returns a new handler.
 */
namespace Cyratra
{
	public class HandlerFactory
	{
		public HandlerBase getHandler(string handlerClassName)
		{
            return getHandler(ParaSocket.instance.getHandlerInfoByName(handlerClassName));
        }


        public HandlerBase getHandlerByCMDID(string socketName,uint cmdID)
		{
			return getHandler(ParaSocket.instance.getHandlerInfo(socketName, cmdID));
		}

        protected HandlerBase getHandler(HandlerInfo hf)
        {
            if (hf == null)
            {
                return null;
            }

            string typeName = hf.nameSpace + "." + hf.className;

            // CreateInstance returns null when the assembly has no type of that name, which is
            // handled below. The cast throws if the type is not a HandlerBase.
            HandlerBase hb = (HandlerBase)ParaSocket.instance.assembly.CreateInstance(typeName);

            if (hb == null)
            {
                Debuger.Log(typeName + ":class is not found");
                return null;
            }

            hb.socket_name = hf.socketName;

            hb.cmdID = hf.cmdID;

            return hb;
        }
    }
}
