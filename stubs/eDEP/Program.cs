// Stand-in for eDEP, the outside air-traffic simulator that eDEPManager.OpeneDEP launches
// (java -jar eDEP-ADSB.jar), which is not part of the project. It does only what the project
// uses of it: it relays the ADS-B reports. Each datagram that arrives on 127.0.0.1:8000 (where
// UdpManager.SendTo sends) is handed on unchanged to 127.0.0.1:7000 (where UdpManager.ReceiveFrom
// listens). Start it from bin/ with `mono eDEP.exe`; it runs until it is killed.
using System;
using System.Net;
using System.Net.Sockets;

namespace eDEP
{
    static class Program
    {
        static void Main()
        {
            IPEndPoint forward = new IPEndPoint(IPAddress.Loopback, 7000);
            using (UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8000)))
            {
                Console.WriteLine("eDEP stand-in: relaying 127.0.0.1:8000 -> " + forward);
                while (true)
                {
                    IPEndPoint from = null;
                    byte[] datagram;
                    try
                    {
                        datagram = socket.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        // A previous send found no one on 7000 (ICMP port unreachable): go on.
                        continue;
                    }
                    socket.Send(datagram, datagram.Length, forward);
                }
            }
        }
    }
}
