using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using File = System.IO.File;

namespace Tests.Integration
{
    [TestClass]
    public class ChainTest
    {
        /// <summary>
        /// The whole chain in one Marea.exe: startup.xml starts FlightPlanManagerService (010), VirtualAutopilotLiteService
        /// (022) and the ground role (ChainGround), which sends the multi-stage plan and walks the VAS to
        /// WAYPOINT_NAVIGATION. The FlightGear stand-in, twenty times faster than real time, starts just south-west of
        /// the plan's first fix. 010's waypoints reach 022, which flies them and names each next one as CurrentWaypoint;
        /// 010 then sends more than its first twenty and reports the leg flown. The waypoints reach the VAS in the order
        /// sent, and CurrentWaypoint names them in turn.
        /// </summary>
        [TestMethod]
        public void ManagerWaypointsAreFlownByTheVasAndGenerationFollows()
        {
            Fly("VirtualAutopilotLiteService", "ChainGround");
        }

        /// <summary>
        /// The same with the virtual autopilot (020) on the FlightGear back end (ApProperties model 1).
        /// </summary>
        [TestMethod]
        public void ManagerWaypointsAreFlownByTheFullVas()
        {
            Tests.VirtualAutopilot.VasRig.WriteSettings(1, "");
            Fly("VirtualAutopilotService", "VasChainGround");
        }

        static void Fly(string vas, string ground)
        {
            string folder = ContainerTests.NewFolder("<startup><service name=\"FlightPlanManagerService\" start=\"true\"/>" +
                "<service name=\"" + vas + "\" start=\"true\"/><service name=\"" + ground + "\" start=\"true\"/></startup>");
            string bin = AppDomain.CurrentDomain.BaseDirectory, exe = typeof(FlightGear.Program).Assembly.Location;
            File.Copy(Path.Combine(bin, "FlightPlanManagerConfiguration.xml"), Path.Combine(folder, "FlightPlanManagerConfiguration.xml"));
            File.Copy(Path.Combine(bin, "FlightPlanManager", "MultiStagePlan.xml"), Path.Combine(folder, "plan.xml"));
            int telemetry = ContainerTests.FreePort(), autopilot = ContainerTests.FreePort();
            File.WriteAllText(Path.Combine(folder, "FlightGear.config"), "origin AIR\nexe-path " + exe + "\ntelemetry-port " + telemetry +
                "\nautopilot-port " + autopilot + "\nfg-ip 127.0.0.1\nlat 41.39\nlon 1.99\naltitude 1000\nvc 60\n");
            // Started before the VAS, so the one the VAS starts from FlightGear.config finds its port taken and ends.
            Process simulator = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --lat=41.39 --lon=1.99 --altitude=1000 --vc=60 " +
                "--heading=45 --speed-up=20 --generic=socket,out,20,localhost," + telemetry + ",udp,telemetry --generic=socket,in,20,localhost," +
                autopilot + ",udp,autopilot") { UseShellExecute = false });
            Process marea = ContainerTests.StartMarea(folder);
            string log = Path.Combine(folder, "ground.log");
            Func<string[]> lines = () => File.Exists(log) ? File.ReadAllLines(log) : new string[0];
            Func<string[], string, int[]> ids = (heard, name) => heard.Where(l => l.StartsWith(name + " ")).Select(l => int.Parse(l.Split(' ')[1])).ToArray();
            try
            {
                DateTime limit = DateTime.UtcNow.AddSeconds(120);
                while (DateTime.UtcNow < limit && !(lines().Contains("CurrentLeg R1 route") && ids(lines(), "newWp").Max() > 22
                    && ids(lines(), "CurrentWaypoint").Distinct().Count() >= 3))
                    Thread.Sleep(200);
                string[] heard = lines();
                string report = string.Join("\n", heard.Distinct());
                int[] sent = ids(heard, "newWp"), reached = ids(heard, "CurrentWaypoint").Distinct().ToArray();
                // Twenty waypoints first, in order; the VAS names the next of them as each is reached and 010 sends more.
                CollectionAssert.AreEqual(Enumerable.Range(1, 20).ToArray(), sent.Take(20).ToArray(), report);
                Assert.IsTrue(reached.Length >= 3, report);
                CollectionAssert.AreEqual(Enumerable.Range(reached[0], reached.Length).ToArray(), reached, report);
                Assert.IsTrue(sent.Max() > 22, report);
                Assert.IsTrue(heard.Contains("CurrentLeg R1 route"), report);
            }
            finally
            {
                if (!marea.HasExited) ContainerTests.Finish(marea, "q\n");
                if (!simulator.WaitForExit(20000)) simulator.Kill();
            }
        }
    }
}
