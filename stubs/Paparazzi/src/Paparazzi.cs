// Stand-in for the Paparazzi autopilot, an outside program. It speaks the text protocol the VAS (020) uses over TCP:
// it listens on 127.0.0.1:<port> (5508) for the VAS, takes "N\t<slot>\t<lat deg>\t<lon deg>\t<alt>" waypoint lines and
// "S\t<state>" state lines, flies one simple aircraft to the loaded waypoints slot after slot, and sends
//   "T\t0\t<lat deg>\t<lon deg>\t<alt>\t<ias>\t<time s>" 4 times a second, "W\t<wind N>\t<wind E>\t<ias>" once a second and
//   "R\t<slot>" when it reaches a waypoint (within 50 m), which frees that slot.
// Arguments: --port=<n> --lat=<deg> --lon=<deg> --alt=<m> --ias=<m/s> --speed-up=<n>. It ends when the VAS disconnects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Paparazzi
{
    public class Program
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const double EarthM = 6371000;
        static readonly double[][] slots = new double[3][];   // lat deg, lon deg, alt
        static double lat = 41.66, lon = -1.0, alt = 300, ias = 20, time;
        static int current;
        static string state = "";

        public static int Main(string[] args)
        {
            Dictionary<string, string> opt = new Dictionary<string, string>();
            foreach (string a in args)
            {
                string[] kv = a.TrimStart('-').Split(new[] { '=' }, 2);
                if (kv.Length == 2) opt[kv[0]] = kv[1];
            }
            Func<string, double, double> get = (k, d) => opt.ContainsKey(k) ? double.Parse(opt[k], Inv) : d;
            lat = get("lat", lat); lon = get("lon", lon); alt = get("alt", alt); ias = get("ias", ias);
            double speedUp = get("speed-up", 1);
            TcpListener listener = new TcpListener(IPAddress.Loopback, (int)get("port", 5508));
            listener.Start();
            Console.WriteLine("Paparazzi stand-in waiting for the VAS on " + listener.LocalEndpoint);
            using (TcpClient vas = listener.AcceptTcpClient())
            {
                listener.Stop();
                NetworkStream link = vas.GetStream();
                Thread reader = new Thread(() => Read(link)) { IsBackground = true };
                reader.Start();
                int tick = 0;
                try
                {
                    while (reader.IsAlive)
                    {
                        Thread.Sleep(250);
                        string lines;
                        lock (slots) lines = Step(0.25 * speedUp);
                        lines += string.Format(Inv, "T\t0\t{0:0.0000000}\t{1:0.0000000}\t{2:0.0}\t{3:0.0}\t{4}\n", lat, lon, alt, ias, (int)time);
                        if (++tick % 4 == 0) lines += string.Format(Inv, "W\t{0:0.0}\t{1:0.0}\t{2:0.0}\n", 2.0, -1.0, ias);
                        byte[] b = Encoding.ASCII.GetBytes(lines);
                        link.Write(b, 0, b.Length);
                    }
                }
                catch (IOException) { }
            }
            return 0;
        }

        /// <summary>Advances dt seconds toward the current waypoint; returns an R line when it is reached.</summary>
        static string Step(double dt)
        {
            time += dt;
            double[] wp = slots[current];
            if (wp == null)
            {
                for (int i = 1; i < 3 && wp == null; i++)
                    if (slots[(current + i) % 3] != null) { current = (current + i) % 3; wp = slots[current]; }
                if (wp == null) return "";
            }
            double n = (wp[0] - lat) * Math.PI / 180 * EarthM, e = (wp[1] - lon) * Math.PI / 180 * EarthM * Math.Cos(lat * Math.PI / 180);
            double d = Math.Sqrt(n * n + e * e), step = Math.Min(d, ias * dt);
            if (d > 0)
            {
                lat += step * n / d / EarthM * 180 / Math.PI;
                lon += step * e / d / (EarthM * Math.Cos(lat * Math.PI / 180)) * 180 / Math.PI;
            }
            alt += Math.Max(-3 * dt, Math.Min(3 * dt, wp[2] - alt));
            if (d - step > 50) return "";
            slots[current] = null;
            string reached = "R\t" + current + "\n";
            current = (current + 1) % 3;
            return reached;
        }

        static void Read(NetworkStream link)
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
                    while ((end = all.IndexOf('\n')) >= 0)
                    {
                        Command(all.Substring(0, end).Split('\t'));
                        all = all.Substring(end + 1);
                    }
                    pending.Clear().Append(all);
                }
            }
            catch (IOException) { }
        }

        static void Command(string[] f)
        {
            int slot;
            double la, lo, al;
            if (f[0] == "N" && f.Length >= 5 && int.TryParse(f[1], out slot) && slot >= 0 && slot < 3 &&
                double.TryParse(f[2], NumberStyles.Float, Inv, out la) && double.TryParse(f[3], NumberStyles.Float, Inv, out lo) &&
                double.TryParse(f[4], NumberStyles.Float, Inv, out al))
            {
                lock (slots) slots[slot] = new[] { la, lo, al };
                Console.WriteLine("waypoint " + slot + ": " + la + " " + lo + " " + al);
            }
            else if (f[0] == "S" && f.Length >= 2)
            {
                state = f[1];
                Console.WriteLine("state " + state);
            }
        }
    }
}
