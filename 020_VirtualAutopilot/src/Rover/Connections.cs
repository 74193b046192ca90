/*
 * Holds the network links to one remote host whose address is read from the global application
 * properties: a TCP stream on port 27015, a UDP sender to port 27015, and a UDP listener on local
 * port 27016. Each Create method opens one link and then sets its flag. Each Get method returns
 * its link only once that flag is set, and null before then. Close shuts all three links, and
 * getInstance hands out one shared object.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace VirtualAutopilot.Rover
{
    class Connections
    {
        private int TCPport = 27015;
        private int UDPOutPort = 27015;
        /// <summary>
        /// Binds on every local interface, but the socket is opened only in
        /// Create_Input_UDP_Connection.
        /// </summary>
        private IPEndPoint IP_UDP_Input = new IPEndPoint(IPAddress.Any, 27016);
        /// <summary>
        /// The address is parsed when the object is built, so an address that is not a valid IP
        /// makes construction throw a FormatException.
        /// </summary>
        private IPAddress remoteAddr = System.Net.IPAddress.Parse(GlobalArea_VAS.getInstance().appoperties.address);
        public NetworkStream TCPstream;
        private TcpClient TCPconnection = new TcpClient();
        private UdpClient UDPOutConnecction = new UdpClient();
        private UdpClient UDPInConnecction;
        public bool IsTCPConnection;
        public bool IsUDPOutConnection;
        public bool IsUDPInConnection;

        protected static Connections instance = null;

        public Connections()
        {
               IsTCPConnection = false;
               IsUDPOutConnection = false;
               IsUDPInConnection = false;
        }

        public void Create_TCP_Connection()
        {
            // Connect blocks and throws on failure, so IsTCPConnection stays false unless both the
            // connect and GetStream succeed.
            TCPconnection.Connect(remoteAddr, TCPport);
            TCPstream = TCPconnection.GetStream();
            IsTCPConnection = true;

            // ASCII command text ending in a NUL byte, sent straight after connecting so the
            // remote waypoint list starts out empty.
            byte[] clearCommand = System.Text.Encoding.ASCII.GetBytes("objFMC.ClearWaypointList();\0");
            TCPstream.Write(clearCommand, 0, clearCommand.Length);
        }

        public void Create_Output_UDP_Connection()
        {
            bool IsTempUDPOutConnection = true;

            // There is no retry limit, so the call blocks, retrying every 100 ms, until Connect
            // stops throwing SocketException.
            while (IsTempUDPOutConnection == true)
            {   
                try
                {
                    UDPOutConnecction.Connect(remoteAddr, UDPOutPort);
                    Console.WriteLine("USAL UDP Output Connected!");
                    IsUDPOutConnection = true;
                    IsTempUDPOutConnection = false;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Create_Input_UDP_Connection()
        {
            // Binding throws if local port 27016 is already taken, and in that case the flag stays
            // false.
            UDPInConnecction = new UdpClient(IP_UDP_Input);
            IsUDPInConnection = true;
        }

        /// <summary>
        /// Closes the links, which ends a read blocked on them.
        /// </summary>
        public void Close()
        {
            TCPconnection.Close();
            UDPOutConnecction.Close();
            // The input client exists only after Create_Input_UDP_Connection, hence the null
            // check.
            if (UDPInConnecction != null) UDPInConnecction.Close();
        }

        public NetworkStream Get_TCP_Stream()
        {
            // Callers must handle null, because the stream is returned only after
            // Create_TCP_Connection has succeeded.
            if (IsTCPConnection)
                return TCPstream;

            return null;
        }

        public UdpClient Get_UDP_Output_Connecction()
        {
            if (IsUDPOutConnection)
                return UDPOutConnecction;

            return null;
        }

        public UdpClient Get_UDP_input_Connecction()
        {
            if (IsUDPInConnection)
                return UDPInConnecction;

            return null;
        }

        /// <summary>
        /// The instance is created on the first call, although the public constructor still lets
        /// other code make separate instances.
        /// </summary>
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
