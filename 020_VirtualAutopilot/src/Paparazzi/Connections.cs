/*
 * Provides one lazily created instance through getInstance. Its address is parsed when that
 * instance is built. connectPaparazzi must run before sendPaparazzi, since streamIN stays null
 * until then, and Close shuts the client.
 */
using System.Text;
using System.Net.Sockets;
using System.Net;

namespace VirtualAutopilot.Paparazzi
{
    /// <summary>
    /// Process-wide TCP link to the external autopilot, at port 5508 of the host ApProperties.xml names (address).
    /// </summary>
    class Connections
    {
        public NetworkStream streamIN;
        private int port = 5508;
        /// <summary>
        /// IPAddress.Parse throws FormatException unless the configured address is a literal IP.
        /// </summary>
        private IPAddress host = IPAddress.Parse(GlobalArea_VAS.getInstance().appoperties.address);
        private TcpClient clientPpz = new TcpClient();

    protected static Connections instance = null;

    private Connections() { }

    public NetworkStream connectPaparazzi()
    {
        clientPpz.Connect(host, port);
        streamIN = clientPpz.GetStream();
        return streamIN;
    }

    public void Close()
    {
        clientPpz.Close();
    }

    public void sendPaparazzi(string msg)
    {
        // ASCII encoding turns each non-ASCII character into '?'.
        byte[] msgtoBuf = System.Text.Encoding.ASCII.GetBytes(msg);
        streamIN.Write(msgtoBuf, 0, msgtoBuf.Length);
        streamIN.Flush() ;
    }

    public static Connections getInstance()
    {
        if (instance == null)
        {
            instance = new Connections();
        }

        return instance;
    }
    }
}
