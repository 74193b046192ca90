/*
 * Manages the links between this program and a flight simulator on the same machine, and drives
 * the flight loop over them. Connections launches the simulator, accepts its telemetry on a TCP
 * listener and opens two UDP clients toward it. Its accessors return null until the matching flag
 * is set. Run calls these in order: launch, wait for telemetry, then connect the UDP side. It then
 * starts a 200 ms timer for the navigation step while its own thread polls the telemetry stream
 * and hands each complete record to Data.Read. State is shared through the GlobalArea singleton.
 */
using System;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Xml;



namespace CompactVAS
{
    public class Connections
    {
       
        TcpListener ListentoFG;
        TcpClient ClientTelem;
        NetworkStream streamFGtoGW;

        public bool IsFGtoGWConnection;
        public bool IsGWtoFGConnection;

        /// <summary>
        /// These ports match the generic socket options passed to the simulator in OpenFlightGear:
        /// telemetry goes out over TCP to 5582, and UDP inputs are read on 5554 and 5555. Changing
        /// one side means changing the other.
        /// </summary>
        Int32 portTelemetry = 5582;
        Int32 portAPSettings1 = 5554;
        Int32 portAPSettings2= 5555;
      
        IPAddress localAddr = IPAddress.Parse("127.0.0.1");
        UdpClient clientAutopilotFG1= new UdpClient();
        UdpClient clientAutopilotFG2=new UdpClient();
    
        public Connections()
        {
            IsFGtoGWConnection=false;
            IsGWtoFGConnection = false;

        }

        /// <summary>
        /// Blocks the caller, retrying once a second on SocketException until both UDP clients
        /// connect; IsGWtoFGConnection is set only after both succeed.
        /// </summary>
        public void Create_GWtoFG()
        {
           
            bool findserver = true;
            while (findserver)
            {
                try
                {
                    clientAutopilotFG1.Connect(localAddr, portAPSettings1);
                    clientAutopilotFG2.Connect(localAddr, portAPSettings2);
                    Console.WriteLine("Ground Control Station Connected!");
                    IsGWtoFGConnection = true;
                    findserver= false;
                }
                catch (SocketException)
                {
                    Thread.Sleep(1000);
                }
            }
        }
        public void Create_FGtoGW() 
        {

            ListentoFG = new TcpListener(localAddr, portTelemetry);
            ListentoFG.Start();
            Console.WriteLine("Waiting Flight Gear Data...");
            ClientTelem = ListentoFG.AcceptTcpClient();
            streamFGtoGW = ClientTelem.GetStream();
            Console.WriteLine("Flight Gear Conected!!");
            IsFGtoGWConnection = true;




        }

        /// <summary>
        /// Returns null until Create_FGtoGW has completed, so callers such as Run must connect
        /// first.
        /// </summary>
        public NetworkStream stream_FGtoGW()
        {
            if (IsFGtoGWConnection) return streamFGtoGW;
            else return null;
            
        }

        public UdpClient ClientAutopilotFG1()
        {
            if (IsGWtoFGConnection) return clientAutopilotFG1;
            else return null;
        }
        public UdpClient ClientAutopilotFG2()
        {
            if (IsGWtoFGConnection) return clientAutopilotFG2;
            else return null;
        }

        /// <summary>
        /// Stops the telemetry listener and closes both directions, so that a later Run can open
        /// them again.
        /// </summary>
        public void Close()
        {
            if (ListentoFG != null) ListentoFG.Stop();
            if (ClientTelem != null) ClientTelem.Close();
            clientAutopilotFG1.Close();
            clientAutopilotFG2.Close();
            // A closed UdpClient cannot be connected again, so fresh clients are created for the
            // next Create_GWtoFG.
            clientAutopilotFG1 = new UdpClient();
            clientAutopilotFG2 = new UdpClient();
            IsFGtoGWConnection = false;
            IsGWtoFGConnection = false;
        }

        public void OpenFlightGear()
        {
           
            System.Diagnostics.Process openfg = new System.Diagnostics.Process();

            openfg.StartInfo.Arguments = "--fg-root=c:\\PROGRA~1\\FlightGear\\data --fg-scenery=c:\\PROGRA~1\\FlightGear\\data\\Scenery;c:\\PROGRA~1\\FlightGear\\scenery --aircraft=j3cub --control=keyboard --disable-intro-music --disable-random-objects --disable-sound --enable-hud --enable-anti-alias-hud --disable-ai-models --lon=2.0634406 --lat=41.837307 --altitude=5000 --heading=60 --vc=100 --enable-clouds3d --geometry=800x600 --timeofday=noon --httpd=5500 --generic=socket,out,5,localhost,5582,tcp,telemetryGPS --generic=socket,in,20,localhost,5554,udp,autopilot --generic=socket,in,50,localhost,5555,udp,control";
            // The simulator's program is the fgfs setting in CompactVASSettings.xml, read from the
            // working directory.
            XmlDocument settings = new XmlDocument();
            settings.Load("CompactVASSettings.xml");
            openfg.StartInfo.FileName = settings.SelectSingleNode("/CompactVASSettings/fgfs").InnerText;
            openfg.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized;

            openfg.Start();

        }

    }


  

    class Run
    {
        CompactVASService CompactVASservice;

        GlobalArea GA = GlobalArea.getInstance();
        Data data = new Data();
        Navigation nav = new Navigation();
        /// <summary>
        /// Holds text read but not yet ended by a newline, so a record split across two reads is
        /// parsed once it is complete.
        /// </summary>
        string pendingTelemetry = "";

        public Run(CompactVASService CompactVASservice)
        {
            this.CompactVASservice = CompactVASservice;
        }

        public void Connect_to_FG()
        {
           
            GA.connections.OpenFlightGear();
            GA.connections.Create_FGtoGW();
            GA.connections.Create_GWtoFG();

        }


        public void readTelemetryFromFG()
        {
            
            Byte[] bytes = new Byte[1024];
           

            // Each complete newline-terminated record is parsed on its own, split on tab and newline. Data.Read
            // expects at least six fields in the order lat, lon, alt, roll, pitch, yaw.
            Int32 bytesleidos = GA.connections.stream_FGtoGW().Read(bytes, 0, bytes.Length);
          
            // Example: if pending holds "1\t2\t" and this read adds "3\t4\t5\t6\n7", the loop
            // below parses the record up to the newline and leaves "7" pending.
            pendingTelemetry += System.Text.Encoding.ASCII.GetString(bytes, 0, bytesleidos);
           
            int recordEnd;
            while ((recordEnd = pendingTelemetry.IndexOf('\n')) >= 0)
            {
                string responseData = pendingTelemetry.Substring(0, recordEnd + 1);
                pendingTelemetry = pendingTelemetry.Substring(recordEnd + 1);

                // The trailing newline yields an empty last element; Data.Read only uses the first
                // six.
                string[] lines = responseData.Split(new char[] { '\t', '\n' });

                data.Read(lines,CompactVASservice);
            }
           
        }
        
        /// <summary>
        /// Runs on a thread-pool thread each time the timer fires, so navigation runs alongside the
        /// telemetry loop and uses the position it last stored in GlobalArea.
        /// </summary>
        private void OnT5Event( Object source, System.Timers.ElapsedEventArgs e)
        {
            nav.AUTO();
            
         
        }



     
        public void Start()
        {
          
            Connect_to_FG();

            // SHORTER PERIODIC CONTROL AT 5Hz;
         

            System.Timers.Timer navigationPeriod = new System.Timers.Timer(200);
            navigationPeriod.Elapsed += OnT5Event;

            navigationPeriod.Enabled = true;

            // Polls DataAvailable without blocking. This loop never exits: Stop aborts the thread,
            // and the timer stops with it.
            try
            {
            while (true)  
            {    
                
              // DataAvailable is true only when bytes are already buffered, so the Read in
              // readTelemetryFromFG returns without waiting; otherwise the loop spins.
              if(GA.connections.stream_FGtoGW().DataAvailable)
                {
                    readTelemetryFromFG();
                   
                   } 
            }
            }
            finally { navigationPeriod.Stop(); }
            


        }

    }

}
