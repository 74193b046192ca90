// Stand-in for the Rover ground vehicle and the control script the VAS (020) starts for it, outside programs.
// It speaks the links the VAS uses, all on 127.0.0.1:
//   TCP 27015: script commands ending in '\0': objFMC.ClearWaypointList(); objFMC.AddWaypoint_FlyToTrack(i,north_ft,east_ft,...);
//              objModem2GS.m_cs_switchEngageAP=1|0; objModem2GS.m_cs_thr_m1p1=x; ...m_cs_steerF_m1p1=x; ...m_cs_steerR_m1p1=x;
//   UDP 27015: servo packets (34 bytes: int time, short n, doubles steerF, steerR, throttle, int engage) and the first packet;
//   UDP 27016: telemetry sent 10 times a second, 203 bytes: latitude, longitude (radians) at 6 and 14, yaw (radians) at 78,
//              speed (ft/s) at 86, time (s) at 170, the waypoint being driven to at 182 (-1 for none).
// With the autopilot engaged it drives to the waypoints in index order (north/east feet from the frame's origin); else by the
// throttle and steering it is given. Arguments: --origin-lat=<deg> --origin-lon=<deg> (the VAS's ApProperties origin,
// default 41.5 1.9). It ends when the VAS closes the TCP link.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Rover
{
    public class Program
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const double A = 6378137.0, E2 = 0.00669437999014, FT = 0.3048, MaxSpeed = 15;
        static readonly SortedDictionary<int, double[]> waypoints = new SortedDictionary<int, double[]>();
        static double north, east, heading, speed, throttle, steer, time;
        static bool engaged;
        static int next;   // the first waypoint not reached yet

        public static int Main(string[] args)
        {
            Dictionary<string, string> opt = new Dictionary<string, string>();
            foreach (string a in args)
            {
                string[] kv = a.TrimStart('-').Split(new[] { '=' }, 2);
                if (kv.Length == 2) opt[kv[0]] = kv[1];
            }
            double lat0 = (opt.ContainsKey("origin-lat") ? double.Parse(opt["origin-lat"], Inv) : 41.5) * Math.PI / 180;
            double lon0 = (opt.ContainsKey("origin-lon") ? double.Parse(opt["origin-lon"], Inv) : 1.9) * Math.PI / 180;
            double s = Math.Sin(lat0), rN = A / Math.Sqrt(1 - E2 * s * s), rM = rN * (1 - E2) / (1 - E2 * s * s);

            TcpListener listener = new TcpListener(IPAddress.Loopback, 27015);
            listener.Start();
            UdpClient servos = new UdpClient(new IPEndPoint(IPAddress.Loopback, 27015));
            new Thread(() => ReadServos(servos)) { IsBackground = true }.Start();
            Console.WriteLine("Rover stand-in waiting for the VAS on " + listener.LocalEndpoint);
            using (TcpClient vas = listener.AcceptTcpClient())
            using (UdpClient telemetry = new UdpClient())
            {
                listener.Stop();
                Thread reader = new Thread(() => ReadCommands(vas.GetStream())) { IsBackground = true };
                reader.Start();
                while (reader.IsAlive)
                {
                    Thread.Sleep(100);
                    byte[] d = new byte[203];
                    lock (waypoints)
                    {
                        int target = Step(0.1);
                        BitConverter.GetBytes(lat0 + north * FT / rM).CopyTo(d, 6);
                        BitConverter.GetBytes(lon0 + east * FT / (rN * Math.Cos(lat0))).CopyTo(d, 14);
                        BitConverter.GetBytes(heading).CopyTo(d, 78);
                        BitConverter.GetBytes(speed).CopyTo(d, 86);
                        BitConverter.GetBytes(time).CopyTo(d, 170);
                        BitConverter.GetBytes(target).CopyTo(d, 182);
                    }
                    try { telemetry.Send(d, d.Length, new IPEndPoint(IPAddress.Loopback, 27016)); }
                    catch (SocketException) { }
                }
            }
            servos.Close();
            return 0;
        }

        /// <summary>Drives dt seconds; returns the index of the waypoint driven to, or -1.</summary>
        static int Step(double dt)
        {
            time += dt;
            int target = -1;
            if (engaged)
            {
                foreach (KeyValuePair<int, double[]> wp in waypoints)
                {
                    if (wp.Key < next) continue;
                    double dn = wp.Value[0] - north, de = wp.Value[1] - east;
                    if (Math.Sqrt(dn * dn + de * de) < 10) { next = wp.Key + 1; continue; }   // reached: on to the next one
                    target = wp.Key;
                    heading = Math.Atan2(de, dn);
                    break;
                }
                speed = target == -1 ? 0 : MaxSpeed;
            }
            else
            {
                speed = throttle * MaxSpeed;
                heading += steer * 0.5 * dt;
            }
            if (target != -1)
            {
                double dn = waypoints[target][0] - north, de = waypoints[target][1] - east;
                double step = Math.Min(Math.Sqrt(dn * dn + de * de), speed * dt);
                north += step * Math.Cos(heading); east += step * Math.Sin(heading);
            }
            else
            {
                north += speed * dt * Math.Cos(heading); east += speed * dt * Math.Sin(heading);
            }
            return target;
        }

        static void ReadCommands(NetworkStream link)
        {
            StringBuilder pending = new StringBuilder();
            byte[] buffer = new byte[1024];
            int count;
            try
            {
                while ((count = link.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Append(Encoding.ASCII.GetString(buffer, 0, count));
                    string all = pending.ToString();
                    int end;
                    while ((end = all.IndexOf('\0')) >= 0)
                    {
                        lock (waypoints) Command(all.Substring(0, end).Trim());
                        all = all.Substring(end + 1);
                    }
                    pending.Clear().Append(all);
                }
            }
            catch (IOException) { }
        }

        static void Command(string c)
        {
            Console.WriteLine(c);
            if (c.StartsWith("objFMC.ClearWaypointList")) { waypoints.Clear(); next = 0; }
            else if (c.StartsWith("objFMC.AddWaypoint_FlyToTrack("))
            {
                string[] f = c.Substring(c.IndexOf('(') + 1).TrimEnd(';', ')').Split(',');
                waypoints[int.Parse(f[0], Inv)] = new[] { double.Parse(f[1], Inv), double.Parse(f[2], Inv) };
            }
            else if (c.StartsWith("objModem2GS.m_cs_"))
            {
                string[] kv = c.Substring("objModem2GS.m_cs_".Length).TrimEnd(';').Split('=');
                double v = double.Parse(kv[1], Inv);
                if (kv[0] == "switchEngageAP") engaged = v != 0;
                else if (kv[0] == "thr_m1p1") throttle = v;
                else if (kv[0] == "steerR_m1p1") steer = v;
            }
        }

        static void ReadServos(UdpClient servos)
        {
            IPEndPoint from = null;
            try
            {
                while (true)
                {
                    byte[] p = servos.Receive(ref from);
                    if (p.Length < 34) continue;
                    lock (waypoints) { steer = BitConverter.ToDouble(p, 14); throttle = BitConverter.ToDouble(p, 22); }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }
    }
}
