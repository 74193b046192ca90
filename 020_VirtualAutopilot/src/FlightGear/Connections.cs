using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

using log4net;

namespace VirtualAutopilot.FlightGear
{
    // Defines the structure of the connections, based on the Singleton pattern

    public class Connections
    {
        // Logger
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // FlightGear Simulator
        private int pTelemetry;
        private int pAutopilot;
        private TcpClient tcpAut;

        private IPAddress fgIp;

        private IPEndPoint ipepAut;
        private IPEndPoint ipepAutFG;

        private IPEndPoint ipepTel;
        private EndPoint ipepTelFG;

        /// <summary>
        /// sockAut is never bound explicitly. The first SendTo binds it to an ephemeral local port.
        /// </summary>
        private Socket sockAut = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private Socket sockTel = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        private Configuration conf = Configuration.GetInstance();
        private Process FGprocess;

        //singleton
        protected static Connections instance;

        /// <summary>
        /// Private constructor, so only GetInstance creates it. The FlightGear address and both
        /// ports come from Configuration.
        /// </summary>
        private Connections()
        {
            fgIp = conf.GetFgIpAddress();
            
            // autopilot connection
            pAutopilot = conf.GetAutopilotPort();
            // Port 0 lets the OS pick a free local port for the TcpClient on loopback.
            ipepAut = new IPEndPoint(System.Net.IPAddress.Parse("127.0.0.1"), 0);
            ipepAutFG = new IPEndPoint(fgIp, pAutopilot);
            
            // telemetry connection
            pTelemetry = conf.GetTelemetryPort();
            // Telemetry is accepted on every local interface at the telemetry port. Bind throws
            // SocketException if the port is taken, so the constructor throws and instance stays
            // null.
            ipepTel = new IPEndPoint(System.Net.IPAddress.Any, pTelemetry);
            // le dados da porta pTelemetry
            ipepTelFG = new IPEndPoint(fgIp, pTelemetry);  

            //dont use this...because if this object.sendto we firstly did a connect....and this firstly did a bind locally and we never use it with the protocol needed
            // conexao para envio de dados para o AP
            tcpAut = new TcpClient(ipepAut);

            // open socket for reading telemetry data
            
            sockTel.Bind(ipepTel);
        }

        

        /// <summary>
        /// Created on the first call. Later calls return the same object and therefore the same
        /// bound telemetry socket.
        /// </summary>
        public static Connections GetInstance()
        {
            if (instance == null)
                instance = new Connections();

            return instance;
        }
        /// <summary>
        /// send data from VAS to FlightGear
        /// </summary>
        /// <param name="data"></param>
        public void SendAutopilot(byte[] data)
        {
            // envia os dados
            sockAut.SendTo(data, ipepAutFG);
        }
        /// <summary>
        /// takes data from FlightGear via Telemetry port to VAS
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int ReadTelemetry(ref byte[] data)
        {
            // Blocks until a datagram arrives and returns its byte count. ipepTelFG is overwritten
            // with the sender's endpoint. data must be large enough for the whole datagram.
            return sockTel.ReceiveFrom(data, ref ipepTelFG); // le os dados da porta ipepTel - Telemetria
        }
        /// <summary>
        /// close connections for FlightGear
        /// </summary>
        public void CloseConnections()
        {
            // FGprocess.Close frees the Process handle. It does not terminate fgfs.
            sockTel.Close();
            
            // se o processo estiver ativo, fecha
            if (FGprocess != null) 
                FGprocess.Close();
        }
        /// <summary>
        /// start FlightGear simulator by commands if doesnt exist already being executed
        /// </summary>
        public void OpenFlightGear()
        {
            // start FlightGear simulator
            Process[] processesGg = Process.GetProcessesByName("fgfs");
            
            // The simulator is started only if no process named "fgfs" is running. When one is
            // already running, FGprocess stays null.
            if (processesGg.Length == 0)
            {
                FGprocess = new Process();

                // le os comandos em um ficherio TXT
                string comm = Configuration.GetInstance().GetConfig();

                FGprocess.StartInfo.Arguments = comm;
                FGprocess.StartInfo.FileName = Configuration.GetInstance().GetExePath();
                // Start throws if the configured executable path cannot be launched.
                FGprocess.Start();
            }
        }
    }
}
