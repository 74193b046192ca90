/*
 * Run is a thread body and marks its thread as background, so it does not keep the process alive.
 * It reads the 7-byte head and checks the three magic bytes and a non-negative length. It then
 * reads exactly that many payload bytes and passes them to the coder, tagged with the peer's
 * address and port. The loop ends when the peer closes the socket, on a bad head, on Close, or on
 * any exception. Close sets the flag before closing the socket. The exception that interrupts a
 * blocked Receive is then not logged, and the manager is not asked to remove the connection.
 */
using System;
using System.Net;
using System.Net.Sockets;
using log4net;

namespace Marea
{
    /// <summary>
    /// One accepted connection of a PersistentTCPTransport. Reads the frames the sending side
    /// writes ('M','R',0x31, a 4-byte length, the payload) and hands each payload to the coder.
    /// </summary>
    public class Connection
    {
        private static readonly ILog log = LogManager.GetLogger("Marea.Transport.PersistentTCP");

        protected Socket socket;
        protected ICoder coder;
        protected ConnectionManager manager;
        private volatile bool closed;

        public Connection(Socket socket, ICoder coder, ConnectionManager manager)
        {
            this.socket = socket;
            this.coder = coder;
            this.manager = manager;
        }

        public void Run()
        {
            System.Threading.Thread.CurrentThread.IsBackground = true;
            byte[] head = new byte[7];
            try
            {
                IPEndPoint remote = (IPEndPoint)socket.RemoteEndPoint;
                TransportAddress ta = new IpTransportAddress(remote.Address, remote.Port, TransportMode.PersistentTCP);
                while (!closed && Read(head))
                {
                    byte[] magic = PersistentTCPTransport.magicNumber;
                    // Bytes 3 to 6 hold the length in host byte order; on a little-endian host, 10
                    // 00 00 00 means a 16-byte payload.
                    int length = BitConverter.ToInt32(head, 3);
                    if (head[0] != magic[0] || head[1] != magic[1] || head[2] != magic[2] || length < 0)
                    {
                        log.Warn("Bad frame from " + remote + ", closing the connection");
                        break;
                    }
                    byte[] data = new byte[length];
                    if (!Read(data)) break;
                    coder.DataReceived(data, 0, length, ta);
                }
            }
            catch (Exception e)
            {
                if (!closed) log.Debug("Connection closed: " + e.Message);
            }
            // Closed by the manager, which then empties its list itself.
            if (!closed) manager.Remove(this);
            Close();
        }

        private bool Read(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = socket.Receive(buffer, read, buffer.Length - read, SocketFlags.None);
                // Receive returns 0 once the peer has shut down, so a frame cut short ends the
                // connection instead of looping forever.
                if (n == 0) return false;
                read += n;
            }
            return true;
        }

        public void Close()
        {
            closed = true;
            socket.Close();
        }
    }
}
