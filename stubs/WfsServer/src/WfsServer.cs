// Stand-in for the EFFIS WFS server (the outside web service of forest-fire hotspots and fires that
// FlightPlan.Optimizer reads). It binds 127.0.0.1 only and answers
// ?request=GetFeature&typeName=EFFIS:<layer>&outputFormat=csv with the layer's CSV, built from the
// hotspot and fire records in its data folder (hotspots.csv, fires.csv).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace WfsServer
{
    public class WfsServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFolder;

        public WfsServer(int port, string dataFolder)
        {
            this.dataFolder = dataFolder;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            listener.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WfsServerData");
            WfsServer server = new WfsServer(port, folder);
            server.Start();
            Console.WriteLine("WFS stand-in on http://127.0.0.1:{0}/effis/wfs serving {1}", port, folder);
            // Runs until the process is ended (Ctrl+C).
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return; // stopped
            }

            int status = 200;
            string body;
            try
            {
                body = Answer(context.Request.QueryString);
            }
            catch (ArgumentException e)
            {
                // Errors come back as a plain-text message with status 400, where an OGC WFS
                // server sends an XML exception report.
                status = 400;
                body = e.Message + "\n";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 ? "text/csv" : "text/plain";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The CSV of the requested layer: the header line, then one line per record, at most
        /// maxFeatures lines when given.
        /// </summary>
        public string Answer(System.Collections.Specialized.NameValueCollection query)
        {
            // Only GetFeature with CSV output is answered; an OGC WFS server also answers
            // GetCapabilities and DescribeFeatureType, which this stub turns away with status 400.
            if (!string.Equals(query["request"], "GetFeature", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Only request=GetFeature is supported.");
            if (!string.Equals(query["outputFormat"], "csv", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Only outputFormat=csv is supported.");
            string typeName = query["typeName"] ?? "";
            if (!typeName.StartsWith("EFFIS:"))
                throw new ArgumentException("Unknown typeName: " + typeName);
            string layer = typeName.Substring("EFFIS:".Length);

            List<string> lines;
            if (layer.StartsWith("Hotspots")) lines = HotspotLines(layer);
            else if (layer.StartsWith("Fires")) lines = FireLines(layer);
            else throw new ArgumentException("Unknown typeName: " + typeName);

            int max;
            if (int.TryParse(query["maxFeatures"], out max) && max > 0 && lines.Count - 1 > max)
                lines = lines.Take(max + 1).ToList();
            return string.Join("\n", lines.ToArray()) + "\n";
        }

        // hotspots.csv: fid,hs_date,hs_time,conf,country,province,commune,corine,class,lat,lon (dates yyyy-M-d)
        private List<string> HotspotLines(string layer)
        {
            int days = DaysOf(layer, "Hotspots", 1, 7);
            bool withClass = days != 1;
            List<string> lines = new List<string>();
            lines.Add("fid,the_geom,hs_date,hs_time,conf,country,province,commune,corine," + (withClass ? "class," : "") + "lat,lon");
            List<string[]> records = Records("hotspots.csv");
            List<DateTime> dates = records.Select(r => DateTime.ParseExact(r[1], "yyyy-M-d", CultureInfo.InvariantCulture)).ToList();
            for (int i = 0; i < records.Count; i++)
            {
                string[] r = records[i];
                if (!InLastDays(dates[i], dates, days)) continue;
                lines.Add(string.Join(",", new string[] { r[0], Point(r[9], r[10]), r[1], r[2], r[3], r[4], r[5], r[6], r[7] })
                    + (withClass ? "," + r[8] : "") + "," + r[9] + "," + r[10]);
            }
            return lines;
        }

        // fires.csv: fid,firedate,country,province,commune,area_ha,countryful,class,lat,lon,lastupdate (dates dd-MM-yyyy)
        private List<string> FireLines(string layer)
        {
            int days = DaysOf(layer, "Fires", 7, 30);
            bool withClass = days != 7;
            List<string> lines = new List<string>();
            lines.Add("fid,the_geom,firedate,country,province,commune,area_ha,countryful," + (withClass ? "class," : "") + "x,y,lastupdate");
            List<string[]> records = Records("fires.csv");
            List<DateTime> dates = records.Select(r => DateTime.ParseExact(r[1], "dd-MM-yyyy", CultureInfo.InvariantCulture)).ToList();
            for (int i = 0; i < records.Count; i++)
            {
                string[] r = records[i];
                if (!InLastDays(dates[i], dates, days)) continue;
                lines.Add(string.Join(",", new string[] { r[0], Point(r[8], r[9]), r[1], r[2], r[3], r[4], r[5], r[6] })
                    + (withClass ? "," + r[7] : "") + "," + r[9] + "," + r[8] + "," + r[10]);
            }
            return lines;
        }

        /// <summary>
        /// The number of days a layer covers (0 for All): e.g. Hotspots1Day is 1, Fires30Days 30.
        /// </summary>
        private static int DaysOf(string layer, string prefix, int shortDays, int longDays)
        {
            string span = layer.Substring(prefix.Length);
            if (span == "All") return 0;
            if (span == shortDays + (shortDays == 1 ? "Day" : "Days")) return shortDays;
            if (span == longDays + "Days") return longDays;
            throw new ArgumentException("Unknown layer: " + layer);
        }

        /// <summary>
        /// Whether a record falls in the last days of the data, counted back from its latest date.
        /// </summary>
        private static bool InLastDays(DateTime date, List<DateTime> all, int days)
        {
            return days == 0 || date > all.Max().AddDays(-days);
        }

        private static string Point(string lat, string lon)
        {
            return "POINT (" + lat + " " + lon + ")";
        }

        private List<string[]> Records(string file)
        {
            return File.ReadAllLines(Path.Combine(dataFolder, file)).Skip(1)
                .Where(l => l.Trim() != "").Select(l => l.Split(',')).ToList();
        }
    }
}
