// Stand-in for the FlightGear flight simulator (outside program), second mode: the generic protocols that
// 007 CompactVAS starts it with. Chosen by an output option of protocol telemetryGPS over tcp:
//   --generic=socket,out,<Hz>,<host>,<port>,tcp,telemetryGPS   connects to 127.0.0.1:<port> and sends lines of
//       lat deg, lon deg, altitude ft, roll, pitch, heading deg (tab separated, '.' decimals, ending in '\n')
//   --generic=socket,in,<Hz>,<host>,<port>,udp,autopilot       autopilot lines read on 127.0.0.1:<port>: heading,
//       speed and altitude locks, then heading bug, AGL hold, altitude hold, AoA hold, pitch hold, speed hold,
//       true heading, vertical speed
//   --generic=socket,in,<Hz>,<host>,<port>,udp,control         control lines read on 127.0.0.1:<port>: aileron,
//       elevator, throttle, rudder, flaps
// The same Aircraft flies (the ground is at 0 ft, so the AGL hold is an altitude hold). It ends when an input port
// is taken (another simulator runs) or once the telemetry receiver has gone.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FlightGear
{
    public static class TelemetryGps
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static bool Wanted(string[] args)
        {
            return Array.Exists(args, a => a.StartsWith("--generic=") && a.EndsWith(",tcp,telemetryGPS"));
        }

        public static int Run(string[] args)
        {
            Dictionary<string, string> opt = new Dictionary<string, string>();
            Dictionary<string, string[]> generic = new Dictionary<string, string[]>();
            foreach (string a in args)
            {
                string[] kv = a.TrimStart('-').Split(new[] { '=' }, 2);
                if (kv.Length < 2) continue;
                if (kv[0] == "generic") { string[] g = kv[1].Split(','); generic[g[g.Length - 1]] = g; }   // socket,in|out,Hz,host,port,tcp|udp,name
                else opt[kv[0]] = kv[1];
            }
            Func<string, double> num = k => opt.ContainsKey(k) ? double.Parse(opt[k], Inv) : 0;
            Aircraft ac = new Aircraft();
            ac.Lat = num("lat"); ac.Lon = num("lon"); ac.Alt = num("altitude"); ac.Heading = num("heading"); ac.Ias = num("vc");
            ac.AltitudeHold = ac.Alt; ac.SpeedHold = ac.Ias; ac.TrueHeading = ac.HeadingBug = ac.Heading;
            ac.HeadLock = "true-heading-hold"; ac.SpeedLock = "speed-with-throttle"; ac.AltLock = "altitude-hold";
            object gate = new object();

            foreach (string name in new[] { "autopilot", "control" })
            {
                if (!generic.ContainsKey(name)) continue;
                Socket input = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                int port = int.Parse(generic[name][4]);
                try { input.Bind(new IPEndPoint(IPAddress.Loopback, port)); }
                catch (SocketException) { Console.Error.WriteLine("FlightGear stand-in: port " + port + " taken, another simulator runs"); return 1; }
                bool autopilot = name == "autopilot";
                Thread reader = new Thread(() =>
                {
                    byte[] buf = new byte[2048];
                    while (true)
                    {
                        int n = input.Receive(buf);
                        foreach (string line in Encoding.ASCII.GetString(buf, 0, n).Split('\n'))
                            if (line.Length > 0) lock (gate) { if (autopilot) Autopilot(ac, line); else Control(ac, line); }
                    }
                });
                reader.IsBackground = true;
                reader.Start();
            }

            string[] tel = generic["telemetryGPS"];
            int hz = int.Parse(tel[2]), telPort = int.Parse(tel[4]);
            TcpClient client = null;
            // The receiver starts listening after it has started the simulator: try for a minute.
            for (int tries = 0; client == null; tries++)
            {
                try { client = new TcpClient(); client.Connect(IPAddress.Loopback, telPort); }
                catch (SocketException) { client = null; if (tries == 600) return 1; Thread.Sleep(100); }
            }
            Console.WriteLine("FlightGear stand-in: telemetryGPS to 127.0.0.1:" + telPort);
            NetworkStream stream = client.GetStream();
            while (true)
            {
                Thread.Sleep(1000 / hz);
                string line;
                lock (gate)
                {
                    ac.Step(1.0 / hz);
                    line = Aircraft.Line(new List<double> { ac.Lat, ac.Lon, ac.Alt, ac.Roll, ac.Pitch, ac.Heading });
                }
                byte[] bytes = Encoding.ASCII.GetBytes(line);
                try { stream.Write(bytes, 0, bytes.Length); }
                catch (System.IO.IOException) { return 0; }
            }
        }

        static void Autopilot(Aircraft ac, string line)
        {
            ac.Command(line);
            string[] f = line.Split('\t');
            double agl;
            if (ac.AltLock == "agl-hold" && f.Length > 4 && double.TryParse(f[4], NumberStyles.Float, Inv, out agl)) ac.AltitudeHold = agl;
        }

        static void Control(Aircraft ac, string line)
        {
            double[] v = new double[4];
            string[] f = line.TrimEnd('\r').Split('\t');
            for (int i = 0; i < 4; i++)
                if (f.Length < 4 || !double.TryParse(f[i], NumberStyles.Float, Inv, out v[i])) return;
            ac.Aileron = v[0]; ac.Elevator = v[1]; ac.Throttle = v[2]; ac.Rudder = v[3];
        }
    }
}
