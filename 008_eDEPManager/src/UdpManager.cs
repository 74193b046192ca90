/*
 * Keeps one shared UDP socket on loopback, bound to local port 7000, that receives datagrams and
 * sends raw bytes or binary-serialized objects to loopback port 8000. Callers get the single
 * instance through GetInstance, and sending and receiving share the same socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace eDEPManager
{
    public class UdpManager
    {
        private Socket udpSock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private EndPoint remEPRecv;
        private EndPoint remEPSend;
        private object myLock;

        private UdpManager() {
            EndPoint localEP = new IPEndPoint(IPAddress.Loopback, 7000);
            udpSock.Bind(localEP);
            remEPRecv = new IPEndPoint(IPAddress.Loopback,8000);
            remEPSend = new IPEndPoint(IPAddress.Loopback, 8000);
            myLock = new object();
        }
        private static UdpManager instance = null;
        private static readonly object instanceLock = new object();

        /// <summary>
        /// Creation happens under instanceLock, so concurrent first calls construct and bind only
        /// one socket.
        /// </summary>
        public static UdpManager GetInstance() {
            lock (instanceLock) {
                if (instance == null)
                    instance = new UdpManager();
            }
            return instance;
        }

        /// <summary>
        /// Blocks until a datagram arrives and overwrites remEPRecv with the sender's endpoint. The
        /// returned array is always 1024 bytes, so any bytes past the datagram's length stay zero.
        /// </summary>
        public byte[] ReceiveFrom() {
            byte[] data = new byte[1024];
            udpSock.ReceiveFrom(data, ref remEPRecv);
            return data;
        }

        public void SendTo(Object obj) {
            MemoryStream ms = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(ms, obj);
            // GetBuffer returns the stream's internal array, whose length can exceed ms.Length.
            SendTo(ms.GetBuffer());
        }

        public void SendTo(byte[] data) {
            udpSock.SendTo(data, remEPSend);
        }
        
    }

}
