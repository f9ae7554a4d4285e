namespace Cyratra
{
    /// <summary>
    /// Where a named socket connects; SocketClient replaces ip by the resolved address.
    /// </summary>
    public class SocketInfo
    {
        public string socketName;
        public string ip;
        public int Port;
        public string path;

        public SocketInfo(string socketName, string ip, int port, string path)
        {
            this.socketName = socketName;
            this.ip = ip;
            Port = port;
            this.path = path;
        }
    }
}
