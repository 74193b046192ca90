/*
 * Runs the tester's Main on a temporary folder holding only a copy of the shipped plan, with
 * console input set to one empty line, then loads the demoFP.xml it writes. The plan must hold six
 * waypoints, the last closing back to the first, and legs named depart and arrive. Console input
 * is restored and the folder deleted even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using FlightPlan;

namespace Tests.FlightPlanTester
{
    [TestClass]
    public class FlightPlanTesterTests
    {
        [TestMethod]
        public void MainReadsTheShippedPlanAndWritesAnOptimizedPlanThatParsesBack()
        {
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..",
                "014_FlightPlanTester", "FlightPlanManagerTests", "Beechcraft-LEBL-BasicScan.xml");
            string folder = Path.Combine(Path.GetTempPath(), "fptester_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            TextReader stdin = Console.In;
            try
            {
                File.Copy(shipped, Path.Combine(folder, "Beechcraft-LEBL-BasicScan.xml"));
                // Whatever Main reads from Console.In gets this single line and then end of input,
                // instead of waiting on the real console.
                Console.SetIn(new StringReader(Environment.NewLine));

                global::FlightPlanTester.Program.Main(new[] { folder });

                global::FlightPlan.FlightPlan fp = global::FlightPlanTester.Program.LoadFP(Path.Combine(folder, "demoFP.xml"));
                // Five points in the optimized order, closed back to the first.
                Waypoint[] wps = fp.GetAllWayPoints();
                Assert.AreEqual(6, wps.Length);
                Assert.AreEqual(wps[0].latitude.AsDouble(), wps[5].latitude.AsDouble(), 1e-9);
                // Five distinct latitudes among the first five show that no point was dropped or
                // repeated before the closing one.
                Assert.AreEqual(5, wps.Take(5).Select(w => w.latitude.AsDouble()).Distinct().Count());
                Assert.IsNotNull(fp.FindLeg("depart"));
                Assert.IsNotNull(fp.FindLeg("arrive"));
            }
            finally
            {
                Console.SetIn(stdin);
                Directory.Delete(folder, true);
            }
        }
    }
}
