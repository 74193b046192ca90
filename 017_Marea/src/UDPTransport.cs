using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using log4net;

namespace Marea
{
    /// <summary>
    /// Datagrams to and from a broadcast or multicast address. The listening socket is shared with
    /// the other nodes of this host (ReuseAddress); every node sends from one socket of its own, so
    /// its own datagrams are recognised by their source port and dropped when they come back.
    /// </summary>
    public class UDPTransport : ITransport
    {
        private static readonly ILog log = LogManager.GetLogger("Marea.Transport.UDP");
        private static Socket sender;

        protected IpTransportAddress address;
        protected Socket socket;
        protected ICoder coder;
        protected Thread th;
        private volatile bool end;

        public UDPTransport(IpTransportAddress t)
        {
            address = t;
        }

        private static Socket GetSender()
        {
            lock (typeof(UDPTransport))
            {
                if (sender == null)
                {
                    sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    sender.EnableBroadcast = true;
                    sender.Bind(new IPEndPoint(IPAddress.Any, 0));
                }
                return sender;
            }
        }

        public void Start(ICoder coder)
        {
            this.coder = coder;
            GetSender();
            IPAddress ip = address.ipEndPoint.Address;
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.EnableBroadcast = true;
            socket.Bind(new IPEndPoint(IPAddress.Any, address.ipEndPoint.Port));
            if (Transport.IsMulticastIP(ip))
                socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(ip, Transport.GetLocalIP(ip)));
            end = false;
            th = new Thread(new ThreadStart(Run));
            th.IsBackground = true;
            th.Start();
            log.Info("Listening on " + address);
        }

        public void Stop()
        {
            end = true;
            socket.Close();
        }

        public void Send(TransportAddress t, byte[] data)
        {
            IPEndPoint ep = ((IpTransportAddress)t).ipEndPoint;
            Socket s = GetSender();
            try
            {
                lock (s)
                {
                    // Multicast leaves through the interface of the local address it was made from.
                    if (Transport.IsMulticastIP(ep.Address))
                        s.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, Transport.GetLocalIP(ep.Address).GetAddressBytes());
                    s.SendTo(data, ep);
                }
            }
            catch (SocketException e)
            {
                throw new TransportSendException("Error in UDPTransport while sending", t, data, e);
            }
        }

        private void Run()
        {
            byte[] buffer = new byte[65536];
            int ownPort = ((IPEndPoint)GetSender().LocalEndPoint).Port;
            while (!end)
            {
                try
                {
                    EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                    int received = socket.ReceiveFrom(buffer, ref remote);
                    IPEndPoint from = (IPEndPoint)remote;
                    if (from.Port == ownPort && Array.IndexOf(Transport.localIPs, from.Address) >= 0)
                        continue;
                    // Decoded here, as the other transports do, so that datagrams are handed on in the
                    // order they came, as coming from this transport's address (the broadcast or
                    // multicast group they were sent to).
                    coder.DataReceived(buffer, 0, received, address);
                }
                catch (Exception e)
                {
                    if (!end) log.Error("UDPTransport error while receiving on " + address, e);
                    if (e is ObjectDisposedException) return;
                }
            }
        }

        public TransportAddress GetTransportAddress()
        {
            return address.Clone();
        }
    }
}
