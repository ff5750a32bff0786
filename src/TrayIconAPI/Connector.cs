using System.Net.Sockets;

namespace TrayIconAPI
{
    /// <summary>
    /// The tray's TCP connection to service 0 on this machine.
    /// </summary>
    public class Connector
    {
        private TcpClient m_Client;
        public void Connect(int port)
        {
            if (m_Client != null) m_Client.Close();
            m_Client = new TcpClient();
            try
            {
                m_Client.Connect("localhost", port);
            }
            catch (SocketException) { }
        }
        /// <summary>
        /// True while the connection is open. A socket that is readable with nothing to read has
        /// been closed by the service.
        /// </summary>
        public bool IsConnected()
        {
            if (m_Client == null || !m_Client.Connected) return false;
            Socket socket = m_Client.Client;
            return !(socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0);
        }
    }
}
