using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Reflection;
using log4net;

namespace VirtualAutopilotLite.FlightGear
{
    /// <summary>
    /// Class responsible for managing the connections between VAS and FlightGear.
    /// </summary>
    public class Connections
    {
        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Remote 611
        #region Declarations


        private int pTelemetry;      
        private int pAutopilot;
        /// <summary>
        /// Unbound UDP socket; the system picks its local port on the first SendTo.
        /// </summary>
        private Socket sockAut = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private Socket sockTel = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private TcpClient tcpAut;
        private IPAddress fgIp;
        private IPEndPoint ipepAut;
        private IPEndPoint ipepAutFG;
        private IPEndPoint ipepTel;
        private EndPoint ipepTelFG;
        private Process FGprocess;
        private Configuration conf = Configuration.GetInstance();
        protected static Connections instance;

        #endregion

        #region Constructor

        private Connections()
        {
            /* FlightGear configuration */

            fgIp = conf.GetFgIpAddress();
            pAutopilot = conf.GetAutopilotPort();
            // Port 0 lets the system pick a free loopback port for the TCP client.
            ipepAut = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 0);
            ipepAutFG = new IPEndPoint(fgIp, pAutopilot);
            pTelemetry = conf.GetTelemetryPort(); 
            // Telemetry arrives on every local interface at the configured port. Bind runs in the
            // constructor, so a port in use makes GetInstance throw and leaves instance null for a
            // retry.
            ipepTel = new IPEndPoint(IPAddress.Any, pTelemetry);
            // ReceiveFrom overwrites this with each datagram's sender.
            ipepTelFG = new IPEndPoint(fgIp, pTelemetry);
            tcpAut = new TcpClient(ipepAut);

            // Bind the socket to the IP end point and listen
            sockTel.Bind(ipepTel);
        }

        #endregion

        #region Instance

        /// <summary>
        /// Method to return the single instance of Connections.
        /// </summary>
        public static Connections GetInstance()
        {
            if (instance == null)
                instance = new Connections();

            return instance;
        }

        #endregion

        #region Communication

        /// <summary>
        /// Method to send data to FlightGear Autopilot.
        /// </summary>
        /// <param name="data">Data to send.</param>
        public void SendAutopilot(byte[] data)
        {
            
            sockAut.SendTo(data, ipepAutFG);
        }

        /// <summary>
        /// Method to read telemetry data from FlightGear.
        /// </summary>
        /// <param name="data">Data read from FlightGear.</param>
        /// <returns>Number of bytes.</returns>
        public int ReadTelemetry(ref byte[] data)
        {
            // Blocks until a datagram arrives; one larger than data throws SocketException.
            return sockTel.ReceiveFrom(data, ref ipepTelFG);
        }

        /// <summary>
        /// Method to close all connections.
        /// </summary>
        public void CloseConnections()
        {
            sockTel.Close();

            // Process.Close releases the handle without ending the simulator.
            if (FGprocess != null)
                FGprocess.Close();
        }

        /// <summary>
        /// Method to open a instance of FlightGear.
        /// </summary>
        public void OpenFlightGear()
        {
            // Any running fgfs counts, even one started elsewhere; then FGprocess keeps its
            // previous value.
            Process[] p = Process.GetProcessesByName("fgfs");

            if (p.Length == 0)
            {
                FGprocess = new Process();
                string configuration = Configuration.GetInstance().GetConfig();
                FGprocess.StartInfo.Arguments = configuration;
                FGprocess.StartInfo.FileName = Configuration.GetInstance().GetExePath();
                FGprocess.Start();
            }
        }

        #endregion                                       
        #endregion
    }
}
