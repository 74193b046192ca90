using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Marea;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using VirtualAutopilot;
using VirtualAutopilotInterface;
using File = System.IO.File;

namespace Tests.AP04Gateway
{
    [TestClass]
    public class EndToEndTest
    {
        /// <summary>
        /// Job 3: the simulator stand-in started by AP04_Gateway.exe, the gateway's serial line on a pty
        /// pair, Marea.exe with the other end as its ap04cpu link and VirtualAutopilotService on the AP04
        /// back end (ApProperties model 4; the AP04 flies the waypoints, VASSettings WAYPOINT_NAVIGATION
        /// FALSE). A ground service in the container sends a waypoint abeam the aircraft: the aircraft
        /// turns and flies to it, its position coming back as ECEPL.uavposition, and once it is there the
        /// gateway's mode DIRECTED comes back as the VAS state.
        /// </summary>
        [TestMethod]
        public void VasWaypointIsFlownAndThePositionComesBack()
        {
            string xml = Path.Combine(Path.GetDirectoryName(typeof(VirtualAutopilotService).Assembly.Location), "..", "VAS", "VirtualAutopilotLayer", "XMLConfig");
            string ap = Path.Combine(xml, "ApProperties.xml"), vas = Path.Combine(xml, "VASSettings.xml");
            string apText = File.ReadAllText(ap), vasText = File.ReadAllText(vas);
            using (SerialRig rig = new SerialRig("cpu"))
            {
                try
                {
                    File.WriteAllText(ap, Regex.Replace(apText, "<key>model</key><value>\\d+", "<key>model</key><value>4"));
                    File.WriteAllText(vas, vasText.Replace("<key>WAYPOINT_NAVIGATION</key><value>TRUE", "<key>WAYPOINT_NAVIGATION</key><value>FALSE"));
                    File.AppendAllText(Path.Combine(rig.Folder, "FlightGear.config"), "heading 0\n");
                    File.WriteAllText(Path.Combine(rig.Folder, "startup.xml"), "<startup><service name=\"VirtualAutopilotService\" start=\"true\"/>" +
                        "<service name=\"Ap04Ground\" start=\"true\"/></startup>");
                    File.WriteAllText(Path.Combine(rig.Folder, "network.xml"), "<configuration><local type=\"serial\" address=\"cpu\" baudRate=\"115200\" options=\"ap04cpu\"/></configuration>");
                    // 1.5 km east of the start (41.66, -1.0), flying north.
                    File.WriteAllText(Path.Combine(rig.Folder, "waypoint.txt"), "41.66 -0.982 3000");
                    rig.Start("AP04_Gateway.exe");
                    rig.Start(typeof(ServiceContainer).Assembly.Location);

                    string log = Path.Combine(rig.Folder, "ground.log"), directed = "ECEPL.vasstate " + (int)VasStateType.DIRECTED;
                    Func<string[]> lines = () => File.Exists(log) ? File.ReadAllLines(log) : new string[0];
                    Func<string, double> metres = l =>
                    {
                        double[] v = l.Split(' ').Skip(1).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                        return Math.Sqrt(Math.Pow((v[0] - 41.66) * 111000, 2) + Math.Pow((v[1] + 0.982) * 83000, 2));
                    };
                    for (int i = 0; i < 1800 && !lines().Contains(directed); i++) Thread.Sleep(100);
                    string[] heard = lines();
                    string report = string.Join("\n", heard.Where(l => !l.Contains("uavposition")).Concat(heard.Where(l => l.Contains("uavposition")).Reverse().Take(3))) + "\n" + rig.Output;
                    Assert.IsTrue(heard.Contains(directed), report);
                    Assert.IsTrue(heard.Where(l => l.StartsWith("ECEPL.uavposition ")).Min(metres) < 150, report);
                }
                finally
                {
                    File.WriteAllText(ap, apText);
                    File.WriteAllText(vas, vasText);
                }
            }
        }
    }
}
