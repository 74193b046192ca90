using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Timers;

namespace AP04_Gateway
{
    class Run
    {
        private GlobalArea globalAP04GWArea;
        private _FullProcess FullProcess = new _FullProcess();        //_FullProcess

        private int counterTicks = 0;
        private UnitConverter convert = new UnitConverter();            // new per ogni thread
        private FCSGCalc FCSGMaths = new FCSGCalc();                    //new per ogni thread
        private Packet_Structures structures = Packet_Structures.getInstance();             //singleton

        private _ReadingArea readVAS;
        private static readonly object vasWriteLock = new object();

        /// <summary>
        /// Writes a whole frame to the VAS and flushes it; the timers and the answers to the VAS's
        /// requests write one frame at a time, so their bytes never interleave.
        /// </summary>
        internal static void SendToVas(byte[] frame)
        {
            lock (vasWriteLock)
            {
                System.IO.Ports.SerialPort port = GlobalArea.getInstance().connections.stream_GWtoVAS();
                port.Write(frame, 0, frame.Length);
                port.BaseStream.Flush();
            }
        }

        //Metodo per leggere i dati ricevuti da FG
        public void readTelemetryFromFG(byte[] dataTelem)
        {
            string responseData = System.Text.Encoding.ASCII.GetString(dataTelem, 0, dataTelem.Length);

            string totalTelemetry = responseData;
            string[] telemetry = totalTelemetry.Split(new Char[] { '\t', '\n' });

            globalAP04GWArea.All_Chunks.Create(telemetry);
        }

        /// <summary>
        /// System.Timers handlers run on thread-pool threads, so the four handlers can run at the
        /// same time and share the same stream to the VAS. Each write is flushed straight away so
        /// every packet leaves as soon as it is built.
        /// </summary>
        private void OnT20Event(Object source, ElapsedEventArgs e)
        {
            byte[] telemetria = structures.telemetry20hz.Create(globalAP04GWArea.All_Chunks);

            byte[] telemetriaCompleta = FullProcess.Create_FullPacket(telemetria);

            SendToVas(telemetriaCompleta);
 
        }

        private void OnT5Event(Object source, ElapsedEventArgs e)
        {
            byte[] telemetria = structures.telemetry5ahz.Create(globalAP04GWArea.All_Chunks);
            byte[] telemetriaCompleta = FullProcess.Create_FullPacket(telemetria);
            SendToVas(telemetriaCompleta);
            globalAP04GWArea.ap04States.CheckAPStates();

        }

        private void OnT1Event(Object source, ElapsedEventArgs e)
        {
            byte[] telemetria = structures.telemetry1hz.Create(globalAP04GWArea.All_Chunks);
            byte[] telemetriaCompleta = FullProcess.Create_FullPacket(telemetria);
            SendToVas(telemetriaCompleta);

            // The guidance packet is only sent in modes other than ON_GROUND and MANUAL_HOT.
            if ((globalAP04GWArea.ap04States.AP04Mode != AP04statesEnum.ON_GROUND) && (globalAP04GWArea.ap04States.AP04Mode != AP04statesEnum.MANUAL_HOT)) //in GW O_G nasce nello stato UP
            {
                byte[] telemetria_guidance = structures.guidance_1Hz.Create(globalAP04GWArea.All_Chunks);
                byte[] telemetriaCompleta_guidance = FullProcess.Create_FullPacket(telemetria_guidance);
                SendToVas(telemetriaCompleta_guidance);   //COM
            }

        }

        private void OnT10Event(Object source, ElapsedEventArgs e)
        {
            globalAP04GWArea.ToFGparameters.Send_Control(); //invia al simulatore
        }

        private void OpenConsoleAP04()
        {
            AP04Console console = new AP04Console();
            console.ShowDialog();
        }

        public void run()
        {
            //creazione singleton GlobalArea
            globalAP04GWArea = GlobalArea.getInstance();
            //buffer che riceve i dati dalla socket telnet
            byte[] dataTelem = new byte[1024]; //24*8 = 192 (row of float) TELEM  (range dei dati)
            //numero di bytes ricevuti da FG (telemetria) attraverso la socket
            int numByte = 0;

            try
            {
                //READING 5HZ DATA    
                readVAS = new _ReadingArea();

                globalAP04GWArea.connections.OpenFlightGear();
                globalAP04GWArea.connections.Create_GWtoVAS();
                //RUNUP SOFTWARE function to read data from VAS object variable
                // Mono never raises SerialPort.DataReceived, so a reader thread waits on the port instead;
                // its reads time out now and then, as Mono cannot end a thread blocked in one.
                Thread readerVAS = new Thread(() => { while (true) try { Run_DataReceived(null, null); } catch (TimeoutException) { } });
                readerVAS.IsBackground = true;
                readerVAS.Start();
                //---Time----
                System.Timers.Timer t20hz = new System.Timers.Timer(50);
                t20hz.Elapsed += new ElapsedEventHandler(OnT20Event);
                t20hz.Enabled = true; //start the timer
                
                System.Timers.Timer t5hz = new System.Timers.Timer(200);
                t5hz.Elapsed += new ElapsedEventHandler(OnT5Event);
                t5hz.Enabled = true; //start the timer

                System.Timers.Timer t1Hz = new System.Timers.Timer(1000);
                t1Hz.Elapsed += new ElapsedEventHandler(OnT1Event);
                t1Hz.Enabled = true; //start the timer

                System.Timers.Timer t10Hz = new System.Timers.Timer(100);
                t10Hz.Elapsed += new ElapsedEventHandler(OnT10Event);
                t10Hz.Enabled = true; //start the timer

                try
                {                    

                    while (true)
                    {
                        // Reads are drained one after another, with a 30 ms pause between them,
                        // for as long as data keeps coming. When a read returns zero bytes, the
                        // loop waits 3 s before polling again.
                        while ((numByte = globalAP04GWArea.connections.ReadTelemetry(ref dataTelem)) > 0)
                        {                          
                            readTelemetryFromFG(dataTelem);
                            globalAP04GWArea.ap04States.CheckAPStates();
                            Thread.Sleep(30);
                        }
                        Thread.Sleep(3000); //sospendo il thread per non consumare risorse nell'attesa di nuovi dati 
                        //se lo stream non ritorna niente
                        
                    }
                }
                catch (Exception ex)
                {
                    t20hz.Stop();
                    t5hz.Stop();
                    t1Hz.Stop();
                    t10Hz.Stop();
                    Console.Error.WriteLine(ex.Message);
                }
            }
            catch (SocketException) //se non riesce ad aprire la connessione esco
            {
                return;
            }
            finally
            {
            }
        }

        private void Run_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            //Read the incoming Data from VAS object
            readVAS.Read(globalAP04GWArea.connections.SerialPort_VAStoGW());
        }
    }
}
