/*
 * Describes one IP interface as a link. It builds the UDP broadcast transport and the persistent
 * TCP transport for that address, tells whether a transport address lies on the same network, and
 * hands out successive multicast addresses. The multicast sequence lives in lastMulticast, which
 * GetNextMulticast advances under a lock on that object.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Timers;

namespace Marea.Gateway
{
    public class IpLink : Link
    {
        public IPAddress ip;
        public int controlPort;
        /// <summary>
        /// Holds the last multicast address handed out. It is null when the link was built without
        /// multicast, and GetNextMulticast then returns null.
        /// </summary>
        public IpTransportAddress lastMulticast;

        public IpLink(IPAddress ip, ushort metric, bool isLocal, bool multicast) : base(metric, isLocal)
        {
            this.ip = ip;

            if (multicast)
            {
                byte[] rawip = ip.GetAddressBytes();
                // The first octet becomes 225 and the other three are kept, so a.b.c.d starts the
                // sequence at 225.b.c.d port 1024. The first address returned is therefore
                // normally port 1025.
                rawip[0] = 225;
                lastMulticast = new IpTransportAddress(new IPAddress(rawip), 1024, TransportMode.UDP);
            }
            else    
                lastMulticast = null;
        }

        public override ITransport[] CreateTransports()
        {
            ITransport[] transports = new ITransport[2] ;
            transports[0] = new UDPTransport(new IpTransportAddress(Transport.GetBroadcastAddress(ip), Transport.broadcastPort, TransportMode.UDP));
            transports[1] = new PersistentTCPTransport(new IpTransportAddress(ip, Transport.controlPort, TransportMode.PersistentTCP));
            return transports;
        }

        public override bool IsSameNetwork(TransportAddress ta)
        {
            if (ta is IpTransportAddress)
            {
                IpTransportAddress ipta = (IpTransportAddress)ta;
                if (Transport.IsMulticastIP(ipta.ipEndPoint.Address))
                {
                    // A multicast destination is mapped to a local IP on the result of Clone, not
                    // on ta itself, before the network comparison.
                    ipta = (IpTransportAddress)ta.Clone(); 
                    ipta.ipEndPoint.Address = Transport.GetLocalIP(ipta.ipEndPoint.Address);
                }
                return Transport.IsSameNetwork(ipta.ipEndPoint.Address, this.ip);
            }

            return false;
        }

        public override TransportAddress GetNextMulticast()
        {
            if (lastMulticast == null)
                return null;

            lock (lastMulticast)
            {
                // Ports advance by one but step over Transport.broadcastPort. If the last port is
                // one below it, the next port is one above it.
                if (lastMulticast.ipEndPoint.Port + 1 == Transport.broadcastPort)
                {
                    lastMulticast.ipEndPoint = new IPEndPoint(lastMulticast.ipEndPoint.Address, lastMulticast.ipEndPoint.Port + 2);
                }
                else
                {
                    lastMulticast.ipEndPoint = new IPEndPoint(lastMulticast.ipEndPoint.Address, lastMulticast.ipEndPoint.Port + 1);
                }
                if (Transport.CheckPortAvailability(lastMulticast, ProtocolType.Udp))
                {
                    return new IpTransportAddress(lastMulticast.ipEndPoint.Address, lastMulticast.ipEndPoint.Port, TransportMode.UDP);
                }
                // When the port is taken, the method calls itself and advances again. The monitor
                // is re-entrant, so the nested lock on the same object does not block. A new
                // object is returned, so callers cannot move the sequence stored in lastMulticast.
                return GetNextMulticast();
            }
        }

        public override TransportAddress GetBroadcastAddress()
        {
            return new IpTransportAddress(Transport.GetBroadcastAddress(ip), Transport.broadcastPort, TransportMode.UDP);
        }
        public override TransportAddress GetControlAddress()
        {
            // Uses the controlPort field, whereas CreateTransports uses Transport.controlPort.
            return new IpTransportAddress(ip, controlPort, TransportMode.PersistentTCP);
        }

        public override bool IsAvailable()
        {
            // Returns true only while the link's address is among Transport.localIPs. IPAddress
            // compares by value in IndexOf.
            if (Array.IndexOf(Transport.localIPs, ip) < 0)
            {
                return false;
            }
            return true;
        }

    }

}
