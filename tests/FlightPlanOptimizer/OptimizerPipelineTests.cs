/*
 * Runs the optimizer end to end against a local WfsServer that serves stubs/WfsServer/data over
 * loopback. The hotspot list is downloaded as CSV, filtered and tied to the closest airport.
 * Branch-and-bound then orders it into legs, and the resulting plan is written to XML and parsed
 * back. Class setup picks a free port, starts the server, sets EFFIS_WFS_URL to it and chooses a
 * temporary folder; cleanup undoes all three. Both tests get their data through Download.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using FlightPlan;
using FlightPlan.Optimizer;
using FlightPlan.Optimizer.Airports;
using FlightPlan.Optimizer.TSPAlgorithms;
using FlightPlan.Optimizer.Wfs;
using FlightPlan.Optimizer.Wfs.FeatureTypes;

namespace Tests.FlightPlanOptimizer
{
    /// <summary>
    /// The optimizer's jobs against the WFS stand-in (stubs/WfsServer) on 127.0.0.1.
    /// </summary>
    [TestClass]
    public class OptimizerPipelineTests
    {
        private static WfsServer.WfsServer server;
        private static string folder;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            // Binding port 0 lets the system choose a free port; the listener is stopped at once
            // so the server can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new WfsServer.WfsServer(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "stubs", "WfsServer", "data"));
            server.Start();
            // The variable is process-wide and stays set for every test in the class until
            // StopServer clears it.
            Environment.SetEnvironmentVariable("EFFIS_WFS_URL", "http://127.0.0.1:" + port + "/effis/wfs");
            // The "N" format gives 32 hex digits without hyphens; the folder is not created here,
            // which is why cleanup checks that it exists.
            folder = Path.Combine(Path.GetTempPath(), "optimizer_" + Guid.NewGuid().ToString("N"));
        }

        [ClassCleanup]
        public static void StopServer()
        {
            Environment.SetEnvironmentVariable("EFFIS_WFS_URL", null);
            server.Stop();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        private static ListOfHotspots Download(FeatureType type)
        {
            // Each call downloads afresh, so two lists of the same feature type are independent
            // and filtering one leaves the other whole.
            string csv = new WfsDataDownloader(folder).DownloadData(type);
            return new ListOfHotspots(type, csv);
        }

        [TestMethod]
        public void DownloadedHotspotsBecomeAnOptimizedFlightPlanThatParsesBack()
        {
            ListOfHotspots hotspots = Download(FeatureType.Hotspots1Day);
            // The expected count of five rests on the served data and this confidence range.
            hotspots.FilterByConf(60, int.MaxValue);
            Assert.AreEqual(5, hotspots.Count);
            Airport airport = new ListOfAirports().GetClosestAirport(hotspots);
            Assert.AreEqual("Aeródromo de Igualada (Barcelona)", airport.Name);

            Waypoint[] points = hotspots.GetWaypointsArray(airport.Waypoint);
            TSPAlgorithm_BB bb = new TSPAlgorithm_BB();
            Leg[] legs = bb.GetSortedPath(points);
            global::FlightPlan.FlightPlan plan = FPGenerator.GetDefaultFlightPlan(new Fix[] { }, legs);
            string xml = Path.Combine(folder, "OptimizedFlightPlan.xml");
            XMLFPWriter.Save(plan, xml);

            XMLFPParser parser = new XMLFPParser();
            parser.SetContent(File.ReadAllText(xml));
            Waypoint[] read = parser.Parse().GetAllWayPoints();
            // From the airport through every hotspot and back, in the order B&B found.
            Assert.AreEqual(points.Length + 1, read.Length);
            // LastResultPath holds indices counted from 1, hence the -1 when looking up points;
            // read[i] must match in both coordinates.
            for (int i = 0; i < bb.LastResultPath.Length; i++)
            {
                Waypoint expected = points[bb.LastResultPath[i] - 1];
                Assert.AreEqual(expected.latitude.AsDouble(), read[i].latitude.AsDouble(), 1e-6);
                Assert.AreEqual(expected.longitude.AsDouble(), read[i].longitude.AsDouble(), 1e-6);
            }
            // Only the latitude of the closing waypoint is compared with the airport.
            Assert.AreEqual(airport.Waypoint.latitude.AsDouble(), read[read.Length - 1].latitude.AsDouble(), 1e-6);
        }

        [TestMethod]
        public void DateFiltersKeepWhatTheirLabelsSay()
        {
            // A hotspot exactly at this day belongs to the second list: the first keeps times
            // strictly before it, the second at or after it.
            DateTime day = new DateTime(2026, 8, 12);
            ListOfHotspots before = Download(FeatureType.HotspotsAll);
            before.FilterDateBefore(day);
            ListOfHotspots after = Download(FeatureType.HotspotsAll);
            after.FilterDateAfter(day);

            // Both counts must be positive, or the All checks below would pass on an empty list.
            Assert.IsTrue(before.Count > 0 && after.Count > 0);
            Assert.IsTrue(before.Cast<Hotspot>().All(h => h.HS_DateTime < day));
            Assert.IsTrue(after.Cast<Hotspot>().All(h => h.HS_DateTime >= day));
        }
    }
}
