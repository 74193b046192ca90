using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Marea
{
    /// <summary>
    /// The addresses and ports this node uses on its networks: the control address (replies and
    /// reliable messages) and the broadcast address (variables, announcements) of the control
    /// interface, and the address helpers the transports and links share.
    /// </summary>
    public static class Transport
    {
        public static TransportAddress Control;
        public static TransportAddress Broadcast;

        /// <summary>
        /// Just above 1024: multicast ports are handed out from 1025 upwards, skipping this one.
        /// MAREA_BROADCAST_PORT in the environment sets another: nodes hear only the nodes on their
        /// port (tests on a shared machine).
        /// </summary>
        public static int broadcastPort = int.Parse(Environment.GetEnvironmentVariable("MAREA_BROADCAST_PORT") ?? "1025");
        public static int controlPort = 1026;

        /// <summary>
        /// The IPv4 addresses of this host, other interfaces before the loopback one.
        /// </summary>
        public static IPAddress[] localIPs;

        /// <summary>
        /// The IPv4 addresses of the interfaces with their masks.
        /// </summary>
        private static List<UnicastIPAddressInformation> interfaces = new List<UnicastIPAddressInformation>();

        static Transport()
        {
            List<IPAddress> ips = new List<IPAddress>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                foreach (UnicastIPAddressInformation u in ni.GetIPProperties().UnicastAddresses)
                    if (u.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ips.Insert(IPAddress.IsLoopback(u.Address) ? ips.Count : 0, u.Address);
                        interfaces.Add(u);
                    }
            if (ips.Count == 0) ips.Add(IPAddress.Loopback);
            localIPs = ips.ToArray();
        }

        /// <summary>
        /// Control becomes ta; Broadcast becomes the broadcast of its network on broadcastPort, or
        /// the port itself (without forced ACK) on a serial link.
        /// </summary>
        public static void SetControlTransport(TransportAddress ta)
        {
            Control = ta;
            if (ta is IpTransportAddress)
                Broadcast = new IpTransportAddress(GetBroadcastAddress(((IpTransportAddress)ta).ipEndPoint.Address), broadcastPort, TransportMode.UDP);
            else if (ta is SerialTransportAddress)
                Broadcast = new SerialTransportAddress(((SerialTransportAddress)ta).serialport, false);
        }

        public static bool IsMulticastIP(IPAddress ip)
        {
            byte first = ip.GetAddressBytes()[0];
            return first >= 224 && first <= 239;
        }

        /// <summary>
        /// The mask of the local interface whose network holds ip, else the mask of its class.
        /// </summary>
        private static byte[] GetMask(IPAddress ip)
        {
            byte[] a = ip.GetAddressBytes();
            foreach (UnicastIPAddressInformation u in interfaces)
            {
                if (u.IPv4Mask == null) continue;
                byte[] m = u.IPv4Mask.GetAddressBytes(), b = u.Address.GetAddressBytes();
                if (m[0] != 0 && Masked(a, m).Equals(Masked(b, m))) return m;
            }
            if (a[0] < 128) return new byte[] { 255, 0, 0, 0 };
            if (a[0] < 192) return new byte[] { 255, 255, 0, 0 };
            return new byte[] { 255, 255, 255, 0 };
        }

        private static IPAddress Masked(byte[] a, byte[] mask)
        {
            byte[] r = new byte[4];
            for (int i = 0; i < 4; i++) r[i] = (byte)(a[i] & mask[i]);
            return new IPAddress(r);
        }

        public static IPAddress GetBroadcastAddress(IPAddress ip)
        {
            byte[] a = ip.GetAddressBytes(), mask = GetMask(ip);
            for (int i = 0; i < 4; i++) a[i] = (byte)(a[i] | ~mask[i]);
            return new IPAddress(a);
        }

        /// <summary>
        /// Multicast addresses count as the local address they were made from (see GetLocalIP).
        /// </summary>
        public static bool IsSameNetwork(IPAddress a, IPAddress b)
        {
            if (IsMulticastIP(a)) a = GetLocalIP(a);
            if (IsMulticastIP(b)) b = GetLocalIP(b);
            byte[] mask = GetMask(a);
            return Masked(a.GetAddressBytes(), mask).Equals(Masked(b.GetAddressBytes(), mask));
        }

        /// <summary>
        /// True when nothing on this host holds the port for that protocol.
        /// </summary>
        public static bool CheckPortAvailability(IpTransportAddress ta, ProtocolType protocol)
        {
            SocketType type = protocol == ProtocolType.Udp ? SocketType.Dgram : SocketType.Stream;
            try
            {
                using (Socket s = new Socket(AddressFamily.InterNetwork, type, protocol))
                    s.Bind(new IPEndPoint(IPAddress.Any, ta.ipEndPoint.Port));
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Multicast addresses are the local address with its first byte replaced (225.x.y.z):
        /// returns the local address ending in the same three bytes.
        /// </summary>
        public static IPAddress GetLocalIP(IPAddress multicast)
        {
            byte[] m = multicast.GetAddressBytes();
            foreach (IPAddress ip in localIPs)
            {
                byte[] b = ip.GetAddressBytes();
                if (b[1] == m[1] && b[2] == m[2] && b[3] == m[3]) return ip;
            }
            return multicast;
        }
    }
}
