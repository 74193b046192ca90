/*
 * Connects a serial device with a FlightGear simulator. Outgoing serial packets are built as byte
 * arrays, then framed by _DLE_ETX, which doubles each 0x10 and adds a 0x10 0x03 end mark.
 * _ReadingArea unframes incoming serial bytes with a small state machine and hands each payload on
 * for processing. Decoded values such as mode, altitude and course go into shared state reached
 * through the GlobalArea and Packet_Structures singletons, and ToFGParameters sends control and
 * autopilot values as text datagrams through the Connections singleton. Configuration reads
 * FlightGear.config once and supplies ports, addresses, the serial port name and the simulator
 * command line, and Create_GWtoVAS must run before the serial accessors return a port.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Diagnostics;
using System.IO.Ports;
using log4net;
using System.Reflection;

namespace AP04_Gateway
{
    #region IDENTIFIED PACKETS

    /// <summary>
    /// Builds the 24-byte waypoint packet in this order: the two id bytes 0xAA and 0x02, the index
    /// byte, latitude and longitude as 8-byte doubles, altitude as a 4-byte float, and the activate
    /// flag. Multi-byte values are in host byte order, as BitConverter gives them.
    /// </summary>
    class GET_WP
    {
        public byte WaypointIndex;
        public double Latitude;
        public double Longitude;
        public float Altitude;
        public byte Activate;
        /// <summary>
        /// id1 and id2 stay null until packet_out has run once. Each create_Id call then replaces
        /// them with a fresh array.
        /// </summary>
        public byte[] id1;
        public byte[] id2;

        public GET_WP(){
        }

        /// <summary>
        /// Copies the target fields from the waypoint and maps activated to 1 or 0. index is
        /// narrowed to a byte with no range check, so in the default unchecked context 300 wraps to
        /// 44. The fields keep these values after the call.
        /// </summary>
        public byte[] Create(Waypoint wp, bool activated, int index)
        {
            Latitude = wp.target_lat;
            Longitude = wp.target_lon;
            Altitude = wp.target_alt;
            if (activated) { Activate = 1; }
            else { Activate = 0; }
            WaypointIndex = (byte)(index);
            return (packet_out());
        }

        private byte[] create_Id1()
        {
            byte[] Id1 = { 0xAA };
            this.id1 = Id1;
            return Id1;
        }

        private byte[] create_Id2()
        {
            byte[] Id2 = { 0x02 };
            this.id2 = Id2;
            return Id2;
        }

        /// <summary>
        /// Sizes the output from its pieces, then copies them in wire order through one running
        /// cursor. With 1+1+1+8+8+4+1 bytes the cursor ends at 24, which is the array length.
        /// </summary>
        private byte[] concatenate()
        {
            byte[] bIndex = new byte[1];
            byte[] bLatitude = new byte[1];
            byte[] bLongitude = new byte[1];
            byte[] bAltitude = new byte[1];
            byte[] bActivate = new byte[1];

            bIndex[0] = this.WaypointIndex;
            bLatitude = BitConverter.GetBytes(this.Latitude);
            bLongitude = BitConverter.GetBytes(this.Longitude);
            bAltitude = BitConverter.GetBytes(this.Altitude);
            bActivate[0] = this.Activate;

            byte[] concatenation = new byte[create_Id1().Length + create_Id2().Length + bIndex.Length + bLatitude.Length +
                                            bLongitude.Length + bAltitude.Length + bActivate.Length];

            int cont = 0;
            // create_Id1 is called on every loop test and every copy, allocating a new one-byte
            // array each time. The value is constant, so the copied byte is the same.
            for (int i = 0; i < create_Id1().Length; i++ ) { concatenation[cont++] = create_Id1()[i]; }
            for (int i = 0; i < create_Id2().Length; i++ ) { concatenation[cont++] = create_Id2()[i]; }
            for (int i = 0; i < bIndex.Length; i++) { concatenation[cont++] = bIndex[i]; }
            for (int i = 0; i < bLatitude.Length; i++) { concatenation[cont++] = bLatitude[i]; }
            for (int i = 0; i < bLongitude.Length; i++) { concatenation[cont++] = bLongitude[i]; }
            for (int i = 0; i < bAltitude.Length; i++) { concatenation[cont++] = bAltitude[i]; }
            for (int i = 0; i < bActivate.Length; i++) { concatenation[cont++] = bActivate[i]; }

            return (concatenation);
        }

        /// <summary>
        /// Builds a fresh array on each call from the current field values, so callers may change
        /// fields and call it again.
        /// </summary>
        public byte[] packet_out()
        {
            byte[] output = this.concatenate();
            return output;
        }
    }

    /// <summary>
    /// Builds a three-byte mode packet: 0xAA, 0x09 and the mode byte, with no check on the mode
    /// value.
    /// </summary>
    class GET_MODE
    {
        public byte Mode;
        public byte[] id1;
        public byte[] id2;

        public GET_MODE()
        {
        }

        public byte[] Create(byte Mode)
        {
            this.Mode = Mode;
            return (packet_out());
        }

        private byte[] create_Id1()
        {
            byte[] Id1 = { 0xAA };
            this.id1 = Id1;
            return Id1;
        }

        private byte[] create_Id2()
        {
            byte[] Id2 = { 0x09 };
            this.id2 = Id2;
            return Id2;
        }



        private byte[] concatenate()
        {
            byte[] bMODE = new byte[1];

            bMODE[0] = this.Mode;

            byte[] concatenation = new byte[create_Id1().Length + create_Id2().Length + bMODE.Length];

            int cont = 0;
            for (int i = 0; i < create_Id1().Length; i++) { concatenation[cont++] = create_Id1()[i]; }
            for (int i = 0; i < create_Id2().Length; i++) { concatenation[cont++] = create_Id2()[i]; }
            for (int i = 0; i < bMODE.Length; i++) { concatenation[cont++] = bMODE[i]; }

            return (concatenation);
        }

        public byte[] packet_out()
        {
            byte[] output = this.concatenate();
            return output;
        }
    }

    /// <summary>
    /// Holds an altitude decoded from a received packet and passes it into the shared autopilot
    /// parameters. value is 0 until Create runs.
    /// </summary>
    public class SET_ALT
    {
        public float value;

        public SET_ALT()
        {
            this.value = 0;
        }

        /// <summary>
        /// Reads a four-byte float at offset 2, skipping the first two bytes, in host byte order.
        /// BitConverter throws if the buffer has fewer than six bytes.
        /// </summary>
        public void Create(byte[] buffer)
        {
            this.value = BitConverter.ToSingle(buffer, 2);
        }

        /// <summary>
        /// Stores the last decoded value as the fixed altitude in GlobalArea's
        /// CurrentAP04Parameters, widened from float to double.
        /// </summary>
        public void Actualize()
        {
            GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixAltitude(this.value);
        }

        /// <summary>
        /// Forwards f directly and leaves this.value unchanged, so a later parameterless call sends
        /// the older decoded value again.
        /// </summary>
        public void Actualize(float f)
        {
            GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixAltitude(f);
        }
    }

    #endregion

    /// <summary>
    /// Singleton that owns the UDP sockets to FlightGear and the serial port. Field initializers
    /// run before the constructor body, so the conf field loads Configuration, reading the config
    /// file if needed, before any endpoint is resolved.
    /// </summary>
    public class Connections
    {
        /// <summary>
        /// Three separate UDP sockets: one sends autopilot text, one sends joystick text, and only
        /// the telemetry socket is bound and receives.
        /// </summary>
        private Socket sockAut = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private Socket sockJoystick = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private Socket sockTel = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        private Configuration conf = Configuration.GetInstance();

        private int portAPSettings1 = 5501;
        private int portAPSettings2 = 5502;
        private int portTelemetry = 5506;
        private int portVASout = 5507;
        private int portVASin = 5509;

        /// <summary>
        /// These two ports come from the settings, with defaults 5506 and 5500, while the port
        /// fields above are fixed numbers.
        /// </summary>
        private int pTelemetry;
        private int pAutopilot;

        IPAddress localAddr = IPAddress.Parse("127.0.0.1");
        IPAddress remoteAddr = IPAddress.Parse("127.0.0.1");

        TcpClient tcpAut;

        IPAddress fgIp;
        IPEndPoint ipepJoystick;
        IPEndPoint ipepAut;
        IPEndPoint ipepAutFG;
        IPEndPoint ipepTel;
        EndPoint ipepTelFG; // Para recibir de cualquier remitente

        private Process FGprocess;
        TcpListener ListentoVAS = null;
        TcpClient ClientVasIn = null;
        NetworkStream streamVAStoGW = null;
        /// <summary>
        /// Both flags become true together in Create_GWtoVAS. Until then the serial accessors
        /// return null.
        /// </summary>
        public bool IsVAStoGWConnection = false;

        TcpClient clientVASout = new TcpClient();
        NetworkStream streamGWtoVAS;
        public SerialPort AP04_sp;

        public bool IsGWtoVASConnection = false;

        /// <summary>
        /// Set once by GetInstance and then shared by every caller.
        /// </summary>
        protected static Connections instance; //Empleando el singleton para un solo socket

        #region SOCKET
        /// <summary>
        /// Resolves the endpoints from configuration and binds the telemetry socket to every local
        /// address on the telemetry port. If another socket already holds that port, Bind throws a
        /// SocketException and construction fails.
        /// </summary>
        private Connections()
        {
            this.IsVAStoGWConnection = false;
            this.IsGWtoVASConnection = false;
            this.fgIp = conf.GetFgIpAddress();
            this.pAutopilot = conf.GetAutopilotPort();

            this.ipepAut = new IPEndPoint(IPAddress.Parse("127.0.0.1"), portAPSettings1);

            // Autopilot datagrams go to fg-ip at the autopilot port. Joystick datagrams, set up
            // below, go to loopback port 5502 whatever fg-ip is.
            this.ipepAutFG = new IPEndPoint(fgIp, pAutopilot);

            this.ipepJoystick = new IPEndPoint(IPAddress.Parse("127.0.0.1"), portAPSettings2);

            this.pTelemetry = conf.GetTelemetryPort();
            this.ipepTel = new IPEndPoint(IPAddress.Any, pTelemetry);
            // Only seeds ReceiveFrom; each receive overwrites it with the actual sender's
            // endpoint.
            this.ipepTelFG = new IPEndPoint(fgIp, pTelemetry);

            this.sockTel.Bind(ipepTel);
        }

        /// <summary>
        /// Opens the configured serial line at 115200 baud, no parity, 8 data bits, with a 500 ms
        /// read timeout, so a blocking Read throws TimeoutException when nothing arrives in time.
        /// If Open throws because the port is missing or busy, both flags stay false.
        /// </summary>
        public void Create_GWtoVAS()
        {
            this.AP04_sp = new SerialPort(conf.GetSerialPort(), 115200, Parity.None, 8);
            this.AP04_sp.ReadTimeout = 500;
            this.AP04_sp.Open();
            this.IsGWtoVASConnection = true;
            this.IsVAStoGWConnection = true;
        }

        /// <summary>
        /// Both accessors return the same SerialPort object, which serves both reading and writing.
        /// </summary>
        public SerialPort SerialPort_VAStoGW()
        {
            if (this.IsVAStoGWConnection) return AP04_sp;
            else return null;
        }

        public SerialPort stream_GWtoVAS()
        {
            if (this.IsGWtoVASConnection) return AP04_sp;
            else return null;
        }

        /// <summary>
        /// Starts the simulator only when no process named fgfs is running, passing the argument
        /// string from Configuration.GetConfig. The executable path is empty unless the file sets
        /// exe-path, and Start throws on an empty file name.
        /// </summary>
        public void OpenFlightGear()
        {
            Process[] processes = Process.GetProcessesByName("fgfs");
            if (processes.Length == 0)
            {
                FGprocess = new Process();

                String g = Configuration.GetInstance().GetConfig();
                FGprocess.StartInfo.Arguments = g;
                FGprocess.StartInfo.FileName = Configuration.GetInstance().GetExePath();
                FGprocess.Start();
            }
        }

        #endregion

        /// <summary>
        /// Creates the instance on the first call. Every later call returns the same object, and so
        /// the same bound telemetry socket.
        /// </summary>
        public static Connections GetInstance()
        {
            if (instance == null) instance = new Connections();
            return instance;
        }

        /// <summary>
        /// Sends the given bytes as one UDP datagram, unchanged and without framing.
        /// </summary>
        public void SendAutopilot(byte[] data)
        {
            sockAut.SendTo(data, ipepAutFG);
        }

        public void SendJoystick(byte[] data)
        {
            sockJoystick.SendTo(data, ipepJoystick);
        }

        /// <summary>
        /// Blocks until a datagram arrives, copies it into data and returns its length. data must
        /// be large enough, since a longer datagram makes ReceiveFrom throw.
        /// </summary>
        public int ReadTelemetry(ref byte[] data)
        {
            int length;
            length = sockTel.ReceiveFrom(data, ref ipepTelFG);
            return (length);
        }

        /// <summary>
        /// Closes only the telemetry socket. Process.Close releases the handle to a simulator this
        /// object started but does not end that process. If the simulator was already running
        /// before OpenFlightGear, FGprocess is null and nothing happens.
        /// </summary>
        public void CloseConnections()
        {
            this.sockTel.Close();
            if (this.FGprocess != null) this.FGprocess.Close();
        }

    }

    #region OUT
    /// <summary>
    /// Packs five floats (aileron, elevator, rudder, throttle and flaps) into 20 bytes.
    /// </summary>
    [Serializable()]
    class ControlSurface1
    {
        public float Aileron;
        public float Elevator;
        public float Rudder;
        public float Throttle;
        public float Flaps;

        public ControlSurface1() { }

        public ControlSurface1(float Aileron, float Elevator, float Rudder, float Throttle, float Flaps)
        {
            this.Aileron = Aileron;
            this.Elevator = Elevator;
            this.Rudder = Rudder;
            this.Throttle = Throttle;
            this.Flaps = Flaps;
        }

        private byte[] concatenate()
        {
            byte[] bAileron = new byte[4];
            byte[] bElevator = new byte[4];
            byte[] bRudder = new byte[4];
            byte[] bThrottle = new byte[4];
            byte[] bFlaps = new byte[4];

            bAileron = BitConverter.GetBytes(this.Aileron);
            bElevator = BitConverter.GetBytes(this.Elevator);
            bRudder = BitConverter.GetBytes(this.Rudder);
            bThrottle = BitConverter.GetBytes(Throttle);
            bFlaps = BitConverter.GetBytes(Flaps);

            // Reversing on big-endian hosts makes every field little-endian on any machine.
            // GET_WP, UavSpeed and MissionTime instead keep host order.
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bAileron, 0, bAileron.Length);
                Array.Reverse(bElevator, 0, bElevator.Length);
                Array.Reverse(bRudder, 0, bRudder.Length);
                Array.Reverse(bThrottle, 0, bThrottle.Length);
                Array.Reverse(bFlaps, 0, bFlaps.Length);
            }

            byte[] concatenation = new byte[(bAileron.Length + bElevator.Length + bRudder.Length + bThrottle.Length + bFlaps.Length)];

            int cont = 0;
            for (int i = 0; i < bAileron.Length; i++) { concatenation[cont++] = bAileron[i]; }
            for (int i = 0; i < bElevator.Length; i++) { concatenation[cont++] = bElevator[i]; }
            for (int i = 0; i < bRudder.Length; i++) { concatenation[cont++] = bRudder[i]; }
            for (int i = 0; i < bThrottle.Length; i++) { concatenation[cont++] = bThrottle[i]; }
            for (int i = 0; i < bFlaps.Length; i++) { concatenation[cont++] = bFlaps[i]; }

            return (concatenation);
        }

        public byte[] getControlSurface1()
        {
            byte[] packet = this.concatenate();
            return (packet);
        }
    }
    #endregion


    /// <summary>
    /// Frames an outgoing packet for the serial line: every 0x10 inside it is doubled, and the
    /// result is wrapped as 0x10, payload, 0x10 0x03. _ReadingArea.Read reverses this on input.
    /// </summary>
    class _DLE_ETX
    {
        private byte DLE = 0x10;
        private byte ETX = 0x03;

        public _DLE_ETX()
        {
        }
        /**
        * Protección del byte DLE: si dentro del paquete a enviar aparece un byte DLE se 
        * introduce un byte DLE extra. El paquete recibido al otro lado queda igual que el original
        **/
        private byte[] insert_middle_DLE(byte[] packet)
        {
            // The packet goes through an ArrayList so bytes can be appended one at a time. Each
            // element is a boxed byte, which is why the comparison casts back to byte.
            _Converter_ArrayList_to_Bytes Convert = new _Converter_ArrayList_to_Bytes();
            ArrayList packet_arraylist = Convert.Convert_ToArray(packet);
            ArrayList packet_dle_arraylist = new ArrayList();

            for (int i = 0; i < packet_arraylist.Count; i++)
            {
                packet_dle_arraylist.Add(packet_arraylist[i]);
                if ((byte)packet_arraylist[i] == DLE)
                {
                    packet_dle_arraylist.Add(DLE);
                }
            }
            byte[] packet_array = Convert.Convert_ToBytes(packet_dle_arraylist);
            return (packet_array);
        }

        /**
        * Inserción de DLE al principio y de DLE ETX al final del paquete
        **/
        public byte[] Create_DLE_ETX(byte[] packet)
        {
            byte[] packet3;
            // Example: {0x01, 0x10, 0x02} is stuffed to {0x01, 0x10, 0x10, 0x02} and framed as
            // {0x10, 0x01, 0x10, 0x10, 0x02, 0x10, 0x03}. The output is always three bytes longer
            // than the stuffed payload, and an empty packet gives {0x10, 0x10, 0x03}.
            byte[] packet2 = this.insert_middle_DLE(packet);

            packet3 = new byte[packet2.Length + 3];
            packet3[0] = DLE;
            int i;
            for (i = 0; i < packet2.Length; i++)
            {
                packet3[i + 1] = packet2[i];
            }
            // After the loop, i equals packet2.Length, so these two writes fill the last two slots
            // of the array.
            packet3[i + 1] = DLE;
            packet3[i + 2] = ETX;
            return (packet3);
        }
    }

    /// <summary>
    /// Singleton holding one long-lived object per packet kind. Decoded values and their defaults
    /// are shared by every caller that goes through getInstance.
    /// </summary>
    class Packet_Structures
    {
        public Waypoint waypoint;
        public SET_SERVO_CAL set_servo_cal;
        public CONTROL control;
        public SET_MODE set_mode;
        public Telemetry1Hz telemetry1hz;
        public Telemetry20Hz telemetry20hz;
        public Telemetry5aHz telemetry5ahz;
        public GUIDANCE_1HZ guidance_1Hz;

        public Runway runway;
        public SET_IAS airspeed;
        public SET_ALT altitude;
        public SET_BRG bearing;

        protected static Packet_Structures instance;

        private Packet_Structures()
        {
            waypoint = new Waypoint();
            set_servo_cal = new SET_SERVO_CAL();
            control = new CONTROL();
            set_mode = new SET_MODE();
            telemetry1hz = new Telemetry1Hz();
            telemetry20hz = new Telemetry20Hz();
            telemetry5ahz = new Telemetry5aHz();
            guidance_1Hz = new GUIDANCE_1HZ();
            runway = new Runway();
            airspeed = new SET_IAS();
            altitude = new SET_ALT();
            bearing = new SET_BRG();
        }

        public static Packet_Structures getInstance()
        {
            if (instance == null)
            {
                instance = new Packet_Structures();
            }
            return instance;
        }
    }

    /// <summary>
    /// Same decode-and-forward path as SET_ALT, but for the fixed course. value is -999 until
    /// Create runs, so a parameterless Actualize before any packet sends -999.
    /// </summary>
    public class SET_BRG
    {
        public float value;

        public SET_BRG()
        {
            this.value = -999;
        }

        public void Create(byte[] buffer)
        {
            this.value = BitConverter.ToSingle(buffer, 2);
        }

        public void Actualize()
        {
            GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixCourse(this.value);
        }

        public void Actualize(float f)
        {
            GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixCourse(f);
        }
    }


    /// <summary>
    /// Check_States takes the mode from byte 2 of the buffer and maps it to a state in the shared
    /// ap04States. Codes 1 and 6, and any value above 9, leave the current mode unchanged.
    /// </summary>
    class SET_MODE
    {
        public byte Mode;

        public SET_MODE()
        {
        }

        public void Check_States(byte[] buffer)
        {
            this.Mode = buffer[2];
            switch (this.Mode)
            {
                case 0:
                    GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.MANUAL;
                    break;
                case 1:
                    break;
                case 2:
                    GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.DIRECTED;
                    break;
                case 3:
                    // Code 3 selects AUTO only when FPqueue.FP() returns true. Otherwise the mode
                    // becomes SAFE, the same state that code 8 sets.
                    if (!GlobalArea.getInstance().FPqueue.FP())
                    {
                        GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.SAFE;
                    }
                    else
                    {
                        GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.AUTO;
                    }
                    break;
                case 4:
                    GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.LAND;
                    break;
                case 5:
                    GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.TAKE_OFF;
                    break;
                case 6:
                    break;
                case 7:
                    GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.MANUAL_HOT;
                    break;
                case 8:
                    GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.SAFE;
                    break;
                case 9:
                    GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.HOLD;
                    break;
            }
        }
    }

    /// <summary>
    /// Holds the values and lock names that go to FlightGear as two text messages: joystick control
    /// values, and autopilot settings with three lock names.
    /// </summary>
    public class ToFGParameters
    {
        public double Heading_Bug_value;
        public double AGL_Hold_value;
        public double Altitude_Hold_value;
        public double AoA_Hold_value;
        public double Pitch_Hold_value;
        public double Speed_with_throttle_value;
        public double True_heading_value;
        public double Vertical_speed_value;

        public double aileron;
        public double elevator;
        public double rudder;
        public double throttle;
        public byte brake;

        /// <summary>
        /// Only the bool constructor sets ready. The parameterless constructor leaves ready false
        /// and all values zero.
        /// </summary>
        private bool ready;

        /// <summary>
        /// The locks start as altitude hold, speed with throttle and true heading hold. The
        /// autopilot_*_lock methods replace them, and NONE sets an empty string.
        /// </summary>
        private string alt_lock = "altitude-hold";
        private string sp_lock = "speed-with-throttle";
        private string head_lock = "true-heading-hold";

        public ToFGParameters() { }

        public ToFGParameters(bool ready)
        {
            Heading_Bug_value = 0;
            AGL_Hold_value = 0;
            Altitude_Hold_value = 0;
            AoA_Hold_value = 0;
            Pitch_Hold_value = 0;
            Speed_with_throttle_value = 0;
            True_heading_value = 0;
            Vertical_speed_value = 0;
            this.ready = ready;
        }

        /// <summary>
        /// Replaces only the true heading, altitude and throttle-speed targets, which are the ones
        /// the default locks use.
        /// </summary>
        public void actualize_autopilot_data(double heading, double altitude, double speed, byte brake)
        {
            this.True_heading_value = heading;
            this.Altitude_Hold_value = altitude;
            this.Speed_with_throttle_value = speed;
            this.brake = brake;
        }

        /// <summary>
        /// Divides each input by 10000 and then by π/4, or by 2π for throttle. For example, aileron
        /// 7854 gives 0.7854 / 0.7854 ≈ 1.0, and throttle 31416 gives 3.1416 / 6.2832 = 0.5. No
        /// clamping is applied.
        /// </summary>
        public void actualize_control_data(double aileron, double elevator, double throttle, double rudder)
        {
            this.aileron = ((aileron / 10000.0) / (Math.PI / 4.0));
            this.elevator = ((elevator / 10000.0) / (Math.PI / 4.0));
            this.rudder = ((rudder / 10000.0) / (Math.PI / 4.0));
            this.throttle = ((throttle / 10000.0) / (2.0 * Math.PI));
        }


        /// <summary>
        /// Sends nothing outside MANUAL and MANUAL_HOT. Values stored in other modes are kept and
        /// go out on the first call made in one of those modes. The wire order is aileron,
        /// elevator, throttle, rudder.
        /// </summary>
        public void Send_Control()
        {
            if (GlobalArea.getInstance().ap04States.AP04Mode == AP04statesEnum.MANUAL ||
                 GlobalArea.getInstance().ap04States.AP04Mode == AP04statesEnum.MANUAL_HOT)
            {
                _FGMessage control = new _FGMessage();
                control.AddFloat(aileron);
                control.AddFloat(elevator);
                control.AddFloat(throttle);
                control.AddFloat(rudder);
                control.AddLineSeparator();
                byte[] dataControl = Encoding.ASCII.GetBytes(control.String());
                GlobalArea.getInstance().connections.SendJoystick(dataControl);
            }
        }

        /// <summary>
        /// Sends in every mode: the three lock names, then eight values in a fixed order, through
        /// the autopilot socket to fg-ip.
        /// </summary>
        public void Send_Autopilot()
        {
            _FGMessage auto_pilot = new _FGMessage();
            auto_pilot.AddString(head_lock);
            auto_pilot.AddString(sp_lock);
            auto_pilot.AddString(alt_lock);
            auto_pilot.AddFloat(Heading_Bug_value);
            auto_pilot.AddFloat(AGL_Hold_value);
            auto_pilot.AddFloat(Altitude_Hold_value);
            auto_pilot.AddFloat(AoA_Hold_value);
            auto_pilot.AddFloat(Pitch_Hold_value);
            auto_pilot.AddFloat(Speed_with_throttle_value);
            auto_pilot.AddFloat(True_heading_value);
            auto_pilot.AddFloat(Vertical_speed_value);
            auto_pilot.AddLineSeparator();

            byte[] dataAutoPilot = Encoding.ASCII.GetBytes(auto_pilot.String());
            GlobalArea.getInstance().connections.SendAutopilot(dataAutoPilot);
        }

        public void autopilot_altitude_lock(AP_Altitude_locks altitude_lock)
        {
            // An enum value with no case leaves the previous lock name in place. The two methods
            // below behave the same way.
            switch (altitude_lock)
            {
                case AP_Altitude_locks.AGL:
                    this.alt_lock = "agl-hold";
                    break;
                case AP_Altitude_locks.ALTITUDE:
                    this.alt_lock = "altitude-hold";
                    break;
                case AP_Altitude_locks.AoA:
                    this.alt_lock = "aoa-hold";
                    break;
                case AP_Altitude_locks.Glidesclope:
                    this.alt_lock = "gs1-hold";
                    break;
                case AP_Altitude_locks.PITCH:
                    this.alt_lock = "pitch-hold";
                    break;
                case AP_Altitude_locks.VERTICAL_SPEED:
                    this.alt_lock = "vertical-speed-hold";
                    break;
                case AP_Altitude_locks.NONE:
                    this.alt_lock = "";
                    break;
            }
        }

        public void autopilot_speed_lock(AP_speed_locks speed_lock)
        {
            switch (speed_lock)
            {
                case AP_speed_locks.SP_PITCH_TRIM:
                    this.sp_lock = "speed-with-pitch-trim";
                    break;
                case AP_speed_locks.SP_THROTTLE:
                    this.sp_lock = "speed-with-throttle";
                    break;
                case AP_speed_locks.NONE:
                    this.sp_lock = "";
                    break;
            }
        }

        public void autopilot_heading_lock(AP_heading_locks heading_lock)
        {
            switch (heading_lock)
            {
                case AP_heading_locks.CDI_COURSE:
                    this.head_lock = "nav1-hold";
                    break;
                case AP_heading_locks.HEADING_BUG:
                    this.head_lock = "dg-heading-hold";
                    break;
                case AP_heading_locks.TRUE_HEADING:
                    this.head_lock = "true-heading-hold";
                    break;
                case AP_heading_locks.WINGS_LEVEL:
                    this.head_lock = "wing-leveler";
                    break;
                case AP_heading_locks.NONE:
                    this.head_lock = "";
                    break;
            }
        }

    }

    #region CAPA MODELO

    /// <summary>
    /// Holds the three fixed targets, starting at altitude 1000, speed 100 and course 180. The
    /// setters accept any value with no range check.
    /// </summary>
    public class CurrentApParameters
    {
        private double fixSpeed;
        private double fixAltitude;
        private double fixCourse;

        public CurrentApParameters()
        {
            this.fixAltitude = 1000;
            this.fixSpeed = 100;
            this.fixCourse = 180;
        }

        public void ActualizeFixSpeed(double spd)
        {
            this.fixSpeed = spd;
        }


        public void ActualizeFixAltitude(double alt)
        {
            this.fixAltitude = alt;
        }


        public void ActualizeFixCourse(double Head)
        {
            this.fixCourse = Head;
        }

        public double GetFixSpeed()
        {
            return this.fixSpeed;
        }

        public double GetFixCourse()
        {
            return this.fixCourse;
        }

        public double GetFixAltitude()
        {
            return this.fixAltitude;
        }
    }
    #endregion CAPA MODELO

    /// <summary>
    /// Singleton that reads FlightGear.config from the working directory once, on the first
    /// GetInstance call.
    /// </summary>
    public class Configuration
    {
        public enum OriginState
        {
            ONGROUND,
            AIR
        }

        protected static Configuration instance;
        private Dictionary<String, String> settings;
        private OriginState origState;
        private static readonly ILog log =
          LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private String fgExePath = String.Empty;
        private String serialPort = "COM20";

        /// <summary>
        /// The first line must hold a word followed by ONGROUND or AIR. Anything else logs a
        /// warning and keeps the enum default, ONGROUND. A file without that line, or a first line
        /// with no space, makes the constructor throw.
        /// </summary>
        private Configuration()
        {
            StreamReader myFile = new StreamReader("FlightGear.config");

            string actual = myFile.ReadLine();
            if (actual.Split(' ')[1] == "ONGROUND") origState = OriginState.ONGROUND;
            else if (actual.Split(' ')[1] == "AIR") origState = OriginState.AIR;
            else log.Warn("Default configuration not recognized. Using ONGROUND default conf.");

            // Default settings. A null value marks a setting that is left out of the command line
            // unless the file supplies a value.
            settings = new Dictionary<string, string>();
            settings.Add("telemetry-port", "5506");
            settings.Add("autopilot-port", "5500");
            settings.Add("fg-ip", "127.0.0.1");
            settings.Add("fg-root", "c:\\PROGRA~1\\FlightGear\\data");
            settings.Add("fg-scenery", "c:\\PROGRA~1\\FlightGear\\data\\Scenery;c:\\PROGRA~1\\FlightGear\\scenery");
            settings.Add("aircraft", "j3cub");
            settings.Add("control", "keyboard");
            settings.Add("fullscreen", "disable");
            settings.Add("splash-screen", "disable");
            settings.Add("intro-music", "disable");
            settings.Add("mouse-pointer", "disable");
            settings.Add("random-objects", "disable");
            settings.Add("freeze", "disable");
            settings.Add("fuel-freeze", "enable");
            settings.Add("clock-freeze", "disable");
            settings.Add("auto-coordination", "enable");
            settings.Add("units", "feet");

            settings.Add("panel", "enable");
            settings.Add("sound", "disable");
            settings.Add("hud", "enable");
            settings.Add("anti-alias-hud", "enable");
            settings.Add("fdm", null);
            settings.Add("aero-model", null);
            settings.Add("wind", "0@0");
            settings.Add("turbulence", "0.0");
            settings.Add("prop:/autopilot/locks/heading", "HDG");
            settings.Add("prop:/autopilot/locks/speed", "IAS");
            settings.Add("prop:/autopilot/locks/altitude", "ALT");


            /*  ORIGIN    ONGROUND  -  AIR   */
            if (origState == OriginState.ONGROUND)
            {
                settings.Add("airport", "LEZG");
                settings.Add("runway", "17L");
            }
            else if (origState == OriginState.AIR)
            {
                settings.Add("airport", "LEZG");
                settings.Add("vor", null);
                settings.Add("ndb", null);
                settings.Add("fix", null);
                settings.Add("airport-id", null);
                settings.Add("offset-distance", null);
                settings.Add("offset-azimuth", null);
                settings.Add("lon", "1");
                settings.Add("lat", "41");
                settings.Add("altitude", "10000");
                settings.Add("heading", null);
                settings.Add("roll", null);
                settings.Add("pitch", null);
                settings.Add("uBody", null);
                settings.Add("vBody", null);
                settings.Add("wBody", null);
                settings.Add("vc", "100");
                settings.Add("mach", null);
                settings.Add("glidescope", null);
                settings.Add("roc", null);

                settings.Add("prop:bool:/engines/engine/running", "true");
                settings.Add("prop:int:/engines/engine/rpm", "2400");
            }

            settings.Add("bpp", null);
            settings.Add("fog", "disable");
            settings.Add("horizon-effect", "disable");
            settings.Add("enhanced-lighting", "disable");
            settings.Add("season", "summer");
            settings.Add("distance-attenuation", "disable");
            settings.Add("specular-highlight", "disable");
            settings.Add("clouds", "disable");
            settings.Add("clouds3d", "disable");

            settings.Add("fov", null);
            settings.Add("shading", "flat");
            settings.Add("skyblend", "disable");
            settings.Add("textures", "disable");
            settings.Add("wireframe", null);
            settings.Add("geometry", "800x600");

            settings.Add("view-offset", null);
            settings.Add("visibility", null);

            settings.Add("timeofday", null);
            settings.Add("time-match-local", null);
            settings.Add("time-match-real", null);

            settings.Add("callsign", null);
            settings.Add("multiplay", null);
            settings.Add("real-weather-fetch", null);
            settings.Add("random-wind", null);
            settings.Add("log-level", "alert");

            // Each later line is split on single spaces and only its first two pieces are used. A
            // value containing a space is cut at that space, and an empty line or a line with no
            // space throws.
            while ((actual = myFile.ReadLine()) != null)
            {
                string[] split = actual.Split(' ');
                // Only keys already present can be overridden. Remove then Add replaces the
                // default. exe-path and serial-port are the extra keys accepted.
                if (settings.Remove(split[0]))
                {
                    settings.Add(split[0], split[1]);
                }
                else
                {
                    // A repeated key is accepted: each later line replaces the earlier value, for
                    // settings keys and for exe-path and serial-port alike.
                    if (split[0] == "exe-path") fgExePath = split[1];
                    else if (split[0] == "serial-port") serialPort = split[1];
                    else log.Warn(split[0] + " config parameter no recognized. IGNORED");
                }

            }
            CheckConfig();
        }

        public static Configuration GetInstance()
        {
            if (instance == null) instance = new Configuration();
            return instance;
        }

        /// <summary>
        /// Only logs at debug level. Null entries are not removed, and GetConfig skips them.
        /// </summary>
        private void CheckConfig()
        {
            foreach (KeyValuePair<String, String> entry in settings)
            {
                if ((entry.Value) == null) log.Debug(entry.Key + " not configured properly. IGNORED");
            }
        }

        /// <summary>
        /// The port getters parse the stored string on every call, so a non-numeric value from the
        /// file throws FormatException at the first call, not while loading.
        /// </summary>
        public Int32 GetTelemetryPort()
        {
            return Int32.Parse(settings["telemetry-port"]);
        }

        public Int32 GetAutopilotPort()
        {
            return Int32.Parse(settings["autopilot-port"]);
        }

        /// <summary>
        /// fg-ip must be a literal address, since IPAddress.Parse does not resolve host names.
        /// </summary>
        public System.Net.IPAddress GetFgIpAddress()
        {
            return System.Net.IPAddress.Parse(settings["fg-ip"]);
        }


        public String GetExePath()
        {
            return fgExePath;
        }

        /// <summary>
        /// The serial line to the ground station, COM20 unless the file sets serial-port.
        /// </summary>
        public String GetSerialPort()
        {
            return serialPort;
        }
        /// <summary>
        /// Builds the FlightGear command line from every non-null setting except the two ports and
        /// fg-ip. fog, shading and units become --key-value, as in --shading-flat. enable and
        /// disable become --value-key, as in --disable-sound. Other values become --key=value, as
        /// in --aircraft=j3cub. Arguments follow dictionary enumeration order.
        /// </summary>
        public String GetConfig()
        {
            String result = String.Empty;

            foreach (KeyValuePair<String, String> entry in settings)
            {
                if ((entry.Key) == "telemetry-port" || (entry.Key) == "autopilot-port" || (entry.Key) == "fg-ip" || (entry.Value) == null)
                { }
                else if ((entry.Key) == "fog" || (entry.Key) == "shading" || (entry.Key) == "units")
                {

                    result += "--" + entry.Key + "-" + entry.Value + " ";

                }
                else if (entry.Value != "disable" & entry.Value != "enable")
                {
                    result += "--" + entry.Key + "=" + entry.Value + " ";

                }
                else
                {
                    result += "--" + entry.Value + "-" + entry.Key + " ";
                }
            }
            // The two generic socket options always name localhost with the configured ports,
            // whatever fg-ip is. With the defaults the first is
            // --generic=socket,out,20,localhost,5506,udp,telemetry.
            result += "--generic=socket,out,20,localhost," + Int32.Parse(settings["telemetry-port"]) + ",udp,telemetry ";
            result += "--generic=socket,in,20,localhost," + Int32.Parse(settings["autopilot-port"]) + ",udp,autopilot";
            return result;
        }



    }

    /// <summary>
    /// Serializes Time as four bytes in host byte order.
    /// </summary>
    [Serializable()]
    class MissionTime
    {
        public int Time;

        public MissionTime()
        {
        }

        public MissionTime(int Time)
        {
            this.Time = Time;
        }

        public byte[] getmissionTime()
        {
            byte[] bTime;
            bTime = BitConverter.GetBytes(this.Time);
            return (bTime);
        }
    }

    /// <summary>
    /// Wraps the mode as a one-byte array.
    /// </summary>
    [Serializable()]
    class AutopilotMode
    {
        public byte Mode;

        public AutopilotMode()
        {
        }

        public AutopilotMode(byte Mode)
        {
            this.Mode = Mode;
        }

        public byte[] getautopilotMode()
        {
            byte[] bMode = new byte[1];
            bMode[0] = Mode;
            return (bMode);
        }
    }

    /// <summary>
    /// Fixed-capacity list whose capacity is set at construction and never grows.
    /// </summary>
    class Buffer<T>
    {
        protected T[] data;
        protected int count;

        public Buffer(int n)
        {
            this.data = new T[n];
            this.count = 0;
        }

        public int Count()
        {
            return (this.count);
        }

        public int Size()
        {
            return (this.data.Length);
        }

        /// <summary>
        /// Only resets count. Old elements stay in the array until overwritten but can no longer be
        /// read through the indexer.
        /// </summary>
        public void Clear()
        {
            this.count = 0;
        }


        /// <summary>
        /// Throws once count reaches capacity; with n = 2, the third Add throws.
        /// </summary>
        public void Add(T element)
        {
            if (this.count < this.data.Length)
            {
                this.data[count] = element;
                count++;
            }
            else
            {
                throw new Exception("Buffer is full!");
            }
        }

        /// <summary>
        /// Both get and set accept only 0 ≤ n &lt; count, so set cannot append. A buffer of size 5
        /// holding 2 elements rejects index 2.
        /// </summary>
        public T this[int n]
        {
            get
            {
                if ((n >= 0) && (n < this.count))
                {
                    return (this.data[n]);
                }
                else
                {
                    throw new ArgumentException("Out of range!");
                }
            }
            set
            {
                if ((n >= 0) && (n < this.count))
                {
                    this.data[n] = value;
                }
                else
                {
                    throw new ArgumentException("Out of range!");
                }
            }
        }


    }

    /*"Apunta" al array cuyos datos seran tratados*/
    class _ReadingArea
    {
        /// <summary>
        /// Unframing states: before a frame starts, inside a payload, and just after a 0x10 inside
        /// a payload.
        /// </summary>
        public enum states
        {
            S_INITIAL,
            READING,
            S_DLE
        } ;
        /// <summary>
        /// The state persists between Read calls, but datos is recreated at the start of each call.
        /// If Read throws, for example on the 500 ms serial timeout, the next call resumes in the
        /// same state with an empty payload.
        /// </summary>
        private states VASTele = states.S_INITIAL;
        private ArrayList datos;

        private _ProcessArea Process;

        public _ReadingArea()
        {
            Process = new _ProcessArea();

            this.datos = new ArrayList();
        }

        /*** Problemas: 

             - Tiene que leer byte a byte, ancho de banda reducido 

        ***/

        public void Read(SerialPort AP04OutData)
        {
            // Reads one byte per port call and returns after one complete frame has been passed to
            // processPacket. Bytes before the first 0x10 are skipped.
            Byte[] databuffer = new Byte[1];
            int count = 0;

            datos = new ArrayList();

            bool stay = true;

            // stay is tested first, so no further byte is read once the end mark has been handled.
            while (stay && (count = AP04OutData.Read(databuffer, 0, databuffer.Length)) > 0)
            {
                switch (VASTele)
                {
                    case states.S_INITIAL:
                        if (databuffer[0] == 0x10)
                            VASTele = states.READING;
                        break;

                    // A 0x10 here only moves to S_DLE; the next byte decides whether it was an
                    // escaped data byte or the start of the end mark.
                    case states.READING:
                        if (databuffer[0] == 0x10)
                        {
                            VASTele = states.S_DLE;
                        }
                        else
                        {
                            datos.Add(databuffer[0]);
                        }
                        break;

                    // 0x10 0x10 yields one 0x10 data byte, and 0x10 0x03 ends the frame. 0x10
                    // followed by any other byte drops the payload so far and starts a new one
                    // with that byte. Example: 10 01 10 10 02 10 03 yields the payload {01, 10,
                    // 02}.
                    case states.S_DLE:
                        if (databuffer[0] == 0x10)
                        {
                            datos.Add(databuffer[0]);
                            VASTele = states.READING;
                        }
                        else if (databuffer[0] == 0x03)
                        {
                            // processPacket receives the same list that is cleared as soon as it
                            // returns.
                            Process.processPacket(datos);
                            datos.Clear();
                            VASTele = states.S_INITIAL;
                            stay = false;
                        }
                        else
                        {
                            datos.Clear();
                            datos.Add(databuffer[0]);
                            VASTele = states.READING;
                        }
                        break;
                }

            }
            datos.Clear();
        }
    }

    /// <summary>
    /// Packs north, east and down speeds into 12 bytes, each float in host byte order with no
    /// endianness adjustment.
    /// </summary>
    [Serializable()]
    class UavSpeed
    {
        public float North;
        public float East;
        public float Down;

        public UavSpeed() { }

        public UavSpeed(float North, float East, float Down)
        {
            this.North = North;
            this.East = East;
            this.Down = Down;
        }

        private byte[] concatenate()
        {
            byte[] bNorth = new byte[4];
            byte[] bEast = new byte[4];
            byte[] bDown = new byte[4];


            bNorth = BitConverter.GetBytes(this.North);
            bEast = BitConverter.GetBytes(this.East);
            bDown = BitConverter.GetBytes(this.Down);



            byte[] concatenation = new byte[(bNorth.Length + bEast.Length + bDown.Length)];

            int cont = 0;
            for (int i = 0; i < bNorth.Length; i++) { concatenation[cont++] = bNorth[i]; }
            for (int i = 0; i < bEast.Length; i++) { concatenation[cont++] = bEast[i]; }
            for (int i = 0; i < bDown.Length; i++) { concatenation[cont++] = bDown[i]; }


            return (concatenation);
        }

        public byte[] getUavSpeed()
        {
            byte[] packet = this.concatenate();
            return (packet);
        }
    }
}
