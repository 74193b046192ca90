/*
 * Sends and receives framed byte messages over TCP, keeping one connected socket per destination.
 * Start binds a listening socket, moving up from the configured port while ports are taken, and
 * starts Run on a thread. Run accepts connections and hands each to a Connection running on its
 * own thread. Send frames each message with a three-byte marker and its length; a send that fails
 * with a reset is queued and retried by TrySending on a helper thread. Stop sets the end flag and
 * closes the listening socket and all connections.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using log4net;

namespace Marea
{
    public class PersistentTCPTransport : ITransport
    {
        protected Thread th;
        protected Thread thTry;
        protected Socket inSocket;
        protected object monitorOutsockets;
        protected object monitorOutBuffer;
        protected ICoder coder;
        protected ConnectionManager connections;

        protected IpTransportAddress address;

        protected Dictionary<TransportAddress, Socket> outSockets;
        /// <summary>
        /// Data whose send hit a connection reset, each paired with its destination, waiting for
        /// TrySending.
        /// </summary>
        protected Queue<KeyValuePair<TransportAddress, byte[]>> outBuffer;

        private static readonly ILog log = LogManager.GetLogger("Marea.Transport.PersistentTCP");

        /// <summary>
        /// Written ahead of each message's length prefix.
        /// </summary>
        public static byte[] magicNumber = new byte[] { (byte)'M', (byte)'R', 0x31 };

        /// <summary>
        /// Volatile because Stop, called on another thread, ends the loop in Run and silences later
        /// send errors.
        /// </summary>
        volatile bool end;

        static Scheduler scheduler = Scheduler.GetInstance();


        public PersistentTCPTransport(IpTransportAddress t)
        {
            connections = new ConnectionManager();
            address = t;
            monitorOutsockets = new object();
            monitorOutBuffer = new object();
            outBuffer = new Queue<KeyValuePair<TransportAddress, byte[]>>();
            outSockets = new Dictionary<TransportAddress, Socket>();
        }

        public void Start(ICoder coder)
        {
            this.coder = coder;

            // Setup listening socket
            int port = address.ipEndPoint.Port;

            // Tries ports upward from the configured one, below 32768, with a fresh socket each
            // time. Winsock error 10048 (address in use) moves on to the next port; any other
            // error is fatal.
            for (; port < 32768;)
            {
                try
                {
                    inSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    address.ipEndPoint = new IPEndPoint(address.ipEndPoint.Address, port);
                    inSocket.Bind(address.ipEndPoint);
                    inSocket.Listen(20);

                }
                catch (SocketException e)
                {
                    if (e.ErrorCode == 10048)
                    {
                        port++;
                        continue;
                    }
                    else
                    {
                        log.Error(e.ToString());
                        throw new TransportException("Error in PersistentTcpTransport while tring to set up the listening socket", e);
                    }
                }

                break;
            }

            // Reads back the bound port. For a configured port of 0, the system picks one.
            address.ipEndPoint.Port = ((IPEndPoint)inSocket.LocalEndPoint).Port;
            log.Info("Local Port = " + address.ipEndPoint.Port);

            // Start thread
            ThreadStart ths = new ThreadStart(this.Run);
            th = new Thread(ths);
            end = false;

            th.Start();
        }

        public void Stop()
        {
            end = true;
            inSocket.Close();
            connections.Close();
        }

        /// <summary>
        /// A frame is the marker bytes, then the data length as four bytes from BitConverter in
        /// machine byte order, then the data.
        /// </summary>
        public void Send(TransportAddress t, byte[] data) 
        {

            IpTransportAddress ip = (IpTransportAddress)t;
            int sent = 0;

            if (log.IsDebugEnabled)
            {
                log.Debug("TCP Packet sent to " + ip.ipEndPoint);
                log.Debug("Bytes sent : " + data.Length);
            }


            try
            {
                // One socket per destination, created and connected on first use and taken under the
                // dictionary lock, as another thread may add or drop one meanwhile; the lock does not
                // cover writing.
                Socket socket;
                lock (outSockets)
                {
                    if (!outSockets.TryGetValue(t, out socket))
                    {
                        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        socket.Connect(ip.ipEndPoint);
                        outSockets.Add(t, socket);
                    }
                }

                // Locking the socket keeps the three writes of one frame together against other
                // senders to the same destination.
                lock (socket)
                {

                    socket.Send(magicNumber);
                    socket.Send(BitConverter.GetBytes(data.Length));

                    // Socket.Send may write fewer bytes than asked, so the loop resumes from the
                    // count already sent.
                    while (sent < data.Length)
                        sent += socket.Send(data, sent, data.Length - sent, SocketFlags.None);
                }


            }
            catch (SocketException e)
            {
                // A failed socket is dropped, so the next send connects again.
                lock (outSockets)
                {
                    Socket failed;
                    if (outSockets.TryGetValue(t, out failed)) failed.Close();
                    outSockets.Remove(t);
                }

                // After Stop, send errors are dropped without a trace.
                if (end == true)
                    return;

                // A reset connection (error 10054) queues the data instead of failing. A retry
                // thread is started only when thTry is not set.
                if (e.ErrorCode == 10054)
                {
                    lock (monitorOutBuffer)
                    {
                        outBuffer.Enqueue(new KeyValuePair<TransportAddress, byte[]>(t, data));
                        log.Debug("Packet Queued");
                    }

                    if (thTry == null)
                    {
                        ParameterizedThreadStart thsTry = new ParameterizedThreadStart(TrySending);
                        thTry = new Thread(thsTry);
                        thTry.Start(t);
                    }
                    return;
                }

                // Any other socket error is logged and rethrown with the destination and data.
                log.Error(e.ToString());
                throw new TransportSendException("Error in PersistentTcpTransport while sending", t, data, e);
            }
        }

        /// <summary>
        /// Drains the queue by calling Send again, each data to the destination it was queued for;
        /// a new reset during this re-queues the data.
        /// </summary>
        private void TrySending(object ta)
        {
            TransportAddress add;

            while (outBuffer.Count > 0)
            {
                byte[] data;
                lock (monitorOutBuffer)
                {
                    KeyValuePair<TransportAddress, byte[]> queued = outBuffer.Dequeue();
                    add = queued.Key;
                    data = queued.Value;
                }

                try
                {
                    // Send opens a new socket because the failed one was dropped. Another reset
                    // queues the data again, so this same loop retries it.
                    Send(add, data);
                }
                catch (TransportException e)
                {
                    // On this thread nobody else would catch it: the peer is gone, the data too.
                    log.Warn("Dropped queued data for " + add, e);
                }
            }

            // Cleared once the queue is empty, so the next reset starts a new thread.
            thTry = null;

        }

        private void Run()
        {
                
            while (!end)
            {
                if (log.IsDebugEnabled)
                    log.Debug("Waiting for TCP Connections...");
            
                Socket tcpSocket;               

                try
                {
                    // Blocks until a peer connects; Stop closes inSocket to end the wait.
                    tcpSocket = inSocket.Accept();
                }
                catch (Exception e)
                {
                    if (e is SocketException)
                    {
                        SocketException socketException = (SocketException)e;
                        if (socketException.ErrorCode == 10004)     //Blocking call canceled
                        {
                            continue;
                        }
                    }

                    // Any error other than a canceled accept ends the loop for good.
                    end = true;

                    log.Error(e.ToString());
                    break;
                }

                try
                {
                    // Each accepted socket gets its own Connection thread with the coder. The
                    // connections manager keeps it so that Stop can close it.
                    Connection connection = new Connection(tcpSocket, coder, connections);
                    Thread th = new Thread(new ThreadStart(connection.Run));
                    connections.Add(connection);

                    th.Start();
                }
                catch (ThreadAbortException)
                {
                }
            }
        }

        public TransportAddress GetTransportAddress()
        {
            return address.Clone();
        }
    }
}
