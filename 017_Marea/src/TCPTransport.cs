/*
 * Sends each message over its own TCP connection and receives messages on a listening socket.
 * Start binds the first free port from the configured one up to 32768, writes the bound port back
 * into the address and starts a thread running Run. Send connects, writes the whole message and
 * closes, and Run reads each accepted connection until the peer closes it, so the end of a
 * connection marks the end of one message. Run hands the message to the coder with the sender's
 * address. Stop sets the end flag and closes the listening socket, which ends Run's Accept call.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using log4net;
using System.IO;

namespace Marea
{
	public class TCPTransport : ITransport
	{
	    private static readonly ILog log = LogManager.GetLogger("Marea.Transport.TCP");
	    private static Scheduler scheduler = Scheduler.GetInstance();
		
		protected Thread th;
	    protected Socket inSocket;
	    protected ICoder coder;
		protected ConnectionManager connections;
		protected IpTransportAddress address;

		/// <summary>
		/// Written by Stop and Send's callers' threads and read by the receive loop, hence
		/// volatile.
		/// </summary>
		private volatile bool end;

		public TCPTransport(IpTransportAddress t)
		{
	        connections = new ConnectionManager();
			address = t;
		}

		public void Start(ICoder coder)
		{
            this.coder = coder;
			int port = address.ipEndPoint.Port;
			while (port < 32768)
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
					// Winsock error 10048 means the address is already in use, so the next port is
					// tried; any other error stops Start.
					if (e.ErrorCode == 10048) // Address in use, try another port
					{ }
					else
					{
						log.Error(e.ToString());
						throw new TransportException("Error in TcpTransport while trying to listen to incoming connections", e);
					}
					port++;
					continue;
				}
				break;
			}
		    // The port is read back from the socket, so a configured port of 0, for which the
		    // system picks one, is recorded as the real one.
		    address.ipEndPoint.Port = ((IPEndPoint) inSocket.LocalEndPoint).Port;
			log.Info("Local Port = " + address.ipEndPoint.Port);

			ThreadStart starter = new ThreadStart(Run);

		    th = new Thread(starter);
		    end = false;
            th.Start();
		}


		public void Stop()
		{
		    // The flag is set before the socket is closed, so the exception this raises in Run is
		    // not logged as an error.
		    end = true;
			inSocket.Close();
		}

		public void Send(TransportAddress t, byte[] data)
		{
			IpTransportAddress ip = (IpTransportAddress)t;
			int i = 0;
			if (log.IsDebugEnabled)
			{
				log.Debug("TCP Packet sent to " + ip.ipEndPoint);
				log.Debug("Bytes sent : " + data.Length);
			}
		    try
		    {
                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint remote = ip.ipEndPoint;
                s.Connect(remote);
                // Send may write only part of the buffer: with 100000 bytes and a first call
                // returning 65536, i becomes 65536 and the next call writes the remaining 34464.
                while (i != data.Length)
                {
                    i += s.Send(data, i, data.Length - i, SocketFlags.None);
                }
                s.Close();
            }
            catch (SocketException e)
            {
                // After Stop, send failures are dropped without an exception.
                if (!end)
                {
                    log.Error(e.ToString());
                    throw new TransportSendException("Error while sending in TcpTransport", t, data, e);
                }
            }
        }

        private void Run()
        {
			EndPoint remote = new IPEndPoint(IPAddress.Any, address.ipEndPoint.Port);
			IPEndPoint remoteIP;
			// One buffer is reused for every read; the message is collected in a MemoryStream, so
			// its size is not bounded by the buffer.
			byte[] buffer = new byte[65536];
            int received = 0;
            while (!end)
            {
                try
                {
					if (log.IsDebugEnabled)
						log.Debug("Waiting for TCP Packets...");
					Socket asocket = inSocket.Accept();
					MemoryStream mem = new MemoryStream();
                    remoteIP = (IPEndPoint)asocket.RemoteEndPoint;                    
				do
				{
					try
					{
						received = asocket.Receive(buffer);
						mem.Write(buffer, 0, received);
					}
					catch (SocketException e)
					{
						// Winsock error 10004 means a blocking call was interrupted and is treated
						// as the end of the message; any other error discards the message by
						// clearing mem.
						if (e.ErrorCode == 10004)
						{
							received = 0;
						}
						else
						{
							log.Error("TcpTransport socket error while receiving", e);
							mem = null;
							received = 0;
						}
					}				
				} while (received != 0);
				asocket.Close();
				if (mem == null)
					continue;
				if (log.IsDebugEnabled)
				{
					log.Debug("TCP Packet received from " + remoteIP.Address);
					log.Debug("Bytes received : " + mem.Length);
				}
                // The port here is the one the sender's connecting socket used, which Send does
                // not bind, so it is not the sender's listening port.
                coder.DataReceived(mem.ToArray(), 0, (int)mem.Length, new IpTransportAddress(remoteIP.Address, remoteIP.Port, TransportMode.TCP));
			}
			catch (ThreadAbortException)
			{ }
			catch (Exception e)
			{
				// Any other exception, including the one Accept raises after Stop, ends the loop;
				// it is logged only when no stop was requested.
				if (!end)
				{
					end = true;
					log.Error(e.ToString());
				}
			}
            }
        }
		
		public TransportAddress GetTransportAddress()
		{
			// A copy is returned so that callers cannot change the address this transport uses.
			return address.Clone();
		}
	}
}
