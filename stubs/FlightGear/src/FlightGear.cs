// Stand-in for the FlightGear flight simulator, an outside program. It speaks FlightGear's generic UDP protocol
// as the project's autopilot layers use it and flies one simple aircraft toward the holds it receives.
// Arguments, as FlightGear takes them (the rest are accepted and ignored):
//   --generic=socket,out,<Hz>,<host>,<port>,udp,telemetry   telemetry lines sent to 127.0.0.1:<port>
//   --generic=socket,in,<Hz>,<host>,<port>,udp,autopilot    autopilot lines read on 127.0.0.1:<port>
//   --lat=<deg> --lon=<deg> --altitude=<ft> --vc=<kt> --heading=<deg>   start in the air (else on the ground at 0,0)
//   --speed-up=<n>                                           simulated time runs n times faster
// Telemetry line (tab separated, '.' decimals, ends in '\n'): 0-2 roll, pitch, heading deg; 3-5 accelerations
// ft/s2; 6-8 roll, pitch, yaw rates deg/s; 9-13 unused; 14 simulated time s; 15 lat deg; 16 lon deg; 17 altitude ft;
// 18-20 speed north, east, down ft/s; 21 IAS kt; 22 TAS kt; 23-25 wind north, east, down (calm).
// The AP04 gateway's protocol (005) adds 26 autopilot mode (1 while a lock is on, else 0) and 27 altitude above
// ground ft (flat ground at 0).
// Autopilot line: heading lock, speed lock, altitude lock (empty = off), then heading bug, AGL hold, altitude hold,
// AoA hold, pitch hold, speed hold, true heading, vertical speed, 0, and optionally aileron, elevator, rudder,
// throttle (-1..1, throttle 0..1) that fly it by hand while all three locks are off.
// It ends when its autopilot port is taken (one simulator a port) or once the telemetry receiver has gone
// (ten sends refused).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FlightGear
{
    public class Aircraft
    {
        const double G = 32.174, KtToFtS = 1.68781, EarthFt = 20925646.0;
        public double Lat, Lon, Alt, Heading, Roll, Pitch, Ias, Time;
        public double RollRate, PitchRate, YawRate, Climb, Accel;
        public string HeadLock = "", SpeedLock = "", AltLock = "";
        public double HeadingBug, AltitudeHold, SpeedHold, TrueHeading, VerticalSpeed;
        public double Aileron, Elevator, Rudder, Throttle;

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Takes the holds (and controls) of one autopilot line; a short or unreadable line is dropped.</summary>
        public void Command(string line)
        {
            string[] f = line.TrimEnd('\r', '\n').Split('\t');
            if (f.Length < 11) return;
            double[] v = new double[f.Length];
            for (int i = 3; i < f.Length; i++)
                if (!double.TryParse(f[i], NumberStyles.Float, Inv, out v[i])) return;
            HeadLock = f[0]; SpeedLock = f[1]; AltLock = f[2];
            HeadingBug = v[3]; AltitudeHold = v[5]; SpeedHold = v[8]; TrueHeading = v[9]; VerticalSpeed = v[10];
            if (f.Length >= 16) { Aileron = v[12]; Elevator = v[13]; Rudder = v[14]; Throttle = v[15]; }
        }

        /// <summary>Advances dt simulated seconds: banks toward the heading hold, climbs toward the altitude hold
        /// and speeds toward the speed hold; with the locks off the controls set bank, pitch and thrust.</summary>
        public void Step(double dt)
        {
            bool manual = HeadLock == "" && SpeedLock == "" && AltLock == "";
            double v = Math.Max(Ias, 1) * KtToFtS;
            double targetRoll, targetClimb, targetIas;
            if (manual)
            {
                targetRoll = Aileron * 30;
                targetClimb = v * Math.Sin(Elevator * 15 * Math.PI / 180);
                targetIas = Throttle * 160;
            }
            else
            {
                double want = HeadLock == "dg-heading-hold" ? HeadingBug : HeadLock == "" ? Heading : TrueHeading;
                double err = ((want - Heading) % 360 + 540) % 360 - 180;
                targetRoll = HeadLock == "wing-leveler" ? 0 : Math.Max(-25, Math.Min(25, err * 1.5));
                targetClimb = AltLock == "vertical-speed-hold" ? VerticalSpeed / 60
                            : AltLock == "" ? 0 : Math.Max(-20, Math.Min(20, (AltitudeHold - Alt) * 0.2));
                targetIas = SpeedLock == "" ? Ias : SpeedHold;
            }
            if (Alt <= 0)
            {
                // On the ground it rolls straight and leaves the ground at 60 kt.
                targetRoll = 0;
                if (Ias < 60) targetClimb = Math.Min(0, targetClimb);
            }
            double oldRoll = Roll, oldPitch = Pitch, oldHeading = Heading;
            Roll += Math.Max(-15 * dt, Math.Min(15 * dt, targetRoll - Roll));
            Accel = Math.Max(-3, Math.Min(3, (targetIas - Ias) * 0.5));
            Ias = Math.Max(0, Ias + Accel * dt);
            Climb = Alt <= 0 && targetClimb < 0 ? 0 : targetClimb;
            Pitch = Math.Asin(Math.Max(-1, Math.Min(1, Climb / v))) * 180 / Math.PI;
            Heading = ((Heading + G * Math.Tan(Roll * Math.PI / 180) / v * 180 / Math.PI * dt) % 360 + 360) % 360;
            double n = Ias * KtToFtS * Math.Cos(Heading * Math.PI / 180), e = Ias * KtToFtS * Math.Sin(Heading * Math.PI / 180);
            Lat += n * dt / EarthFt * 180 / Math.PI;
            Lon += e * dt / (EarthFt * Math.Cos(Lat * Math.PI / 180)) * 180 / Math.PI;
            Alt = Math.Max(0, Alt + Climb * dt);
            RollRate = (Roll - oldRoll) / dt; PitchRate = (Pitch - oldPitch) / dt;
            YawRate = (((Heading - oldHeading) % 360 + 540) % 360 - 180) / dt;
            Time += dt;
        }

        /// <summary>The telemetry fields 0-25 in order; callers may add fields of their own after them.</summary>
        public List<double> Telemetry()
        {
            double n = Ias * KtToFtS * Math.Cos(Heading * Math.PI / 180), e = Ias * KtToFtS * Math.Sin(Heading * Math.PI / 180);
            return new List<double> { Roll, Pitch, Heading, Accel * KtToFtS, 0, -G, RollRate, PitchRate, YawRate, 0, 0, 0, 0, 0,
                Time, Lat, Lon, Alt, n, e, -Climb, Ias, Ias, 0, 0, 0 };
        }

        public static string Line(List<double> fields)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < fields.Count; i++)
                sb.Append(i == 0 ? "" : "\t").Append(fields[i].ToString("0.########", Inv));
            return sb.Append('\n').ToString();
        }
    }

    public class Program
    {
        public static int Main(string[] args)
        {
            if (TelemetryGps.Wanted(args)) return TelemetryGps.Run(args);   // 007's protocols: src/TelemetryGps.cs
            Dictionary<string, string> opt = new Dictionary<string, string>();
            int telPort = 5506, apPort = 5500, hz = 20;
            foreach (string a in args)
            {
                string[] kv = a.TrimStart('-').Split(new[] { '=' }, 2);
                if (kv[0] == "generic" && kv.Length == 2)
                {
                    string[] g = kv[1].Split(',');   // socket,in|out,Hz,host,port,udp,name
                    if (g.Length >= 5 && g[1] == "out") { telPort = int.Parse(g[4]); hz = int.Parse(g[2]); }
                    if (g.Length >= 5 && g[1] == "in") apPort = int.Parse(g[4]);
                }
                else if (kv.Length == 2) opt[kv[0]] = kv[1];
            }
            Func<string, double, double> num = (k, d) => opt.ContainsKey(k) ? double.Parse(opt[k], CultureInfo.InvariantCulture) : d;
            Aircraft ac = new Aircraft();
            ac.Lat = num("lat", 0); ac.Lon = num("lon", 0); ac.Heading = num("heading", 0);
            ac.Alt = opt.ContainsKey("lat") ? num("altitude", 0) : 0;
            ac.Ias = opt.ContainsKey("lat") ? num("vc", 0) : 0;
            ac.AltitudeHold = ac.Alt; ac.SpeedHold = ac.Ias; ac.TrueHeading = ac.HeadingBug = ac.Heading;
            ac.HeadLock = "true-heading-hold"; ac.SpeedLock = "speed-with-throttle"; ac.AltLock = "altitude-hold";
            double speedUp = num("speed-up", 1);

            Socket input = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            input.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
            try { input.Bind(new IPEndPoint(IPAddress.Loopback, apPort)); }
            catch (SocketException) { Console.Error.WriteLine("FlightGear stand-in: port " + apPort + " taken, another simulator runs"); return 1; }
            Socket output = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            output.Connect(new IPEndPoint(IPAddress.Loopback, telPort));
            object gate = new object();
            Thread reader = new Thread(() =>
            {
                byte[] buf = new byte[2048];
                while (true)
                {
                    int n = input.Receive(buf);
                    foreach (string line in Encoding.ASCII.GetString(buf, 0, n).Split('\n'))
                        if (line.Length > 0) lock (gate) ac.Command(line);
                }
            });
            reader.IsBackground = true;
            reader.Start();
            Console.WriteLine("FlightGear stand-in: telemetry to 127.0.0.1:" + telPort + ", autopilot on 127.0.0.1:" + apPort);
            int refused = 0;
            while (refused < 10)
            {
                Thread.Sleep(1000 / hz);
                string line;
                lock (gate)
                {
                    ac.Step(speedUp / hz);
                    List<double> fields = ac.Telemetry();
                    fields.Add(ac.HeadLock == "" && ac.SpeedLock == "" && ac.AltLock == "" ? 0 : 1);
                    fields.Add(ac.Alt);
                    line = Aircraft.Line(fields);
                }
                try { output.Send(Encoding.ASCII.GetBytes(line)); }
                catch (SocketException) { refused++; }
            }
            return 0;
        }
    }
}
