using System.IO;
using File = System.IO.File;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// The WPF monitors' services named in startup.xml: where WPF is absent (Mono) the container logs
    /// that it cannot load them and goes on running.
    /// </summary>
    [TestClass]
    public class WpfServiceLoadTests
    {
        [TestMethod]
        public void TheContainerLogsAWpfServiceItCannotLoadAndKeepsRunning()
        {
            if (System.Type.GetType("System.Windows.Window, PresentationFramework") != null)
                Assert.Inconclusive("WPF is installed here: the service would open its window.");
            string folder = ContainerTests.NewFolder("<startup><service name=\"FlightPlanMonitorService\" start=\"true\"/>" +
                "<service name=\"FlightMonitorService\" start=\"true\"/><service name=\"StartProbe\" start=\"true\"/></startup>");
            string output = ContainerTests.Finish(ContainerTests.StartMarea(folder), "1\nq\n");
            StringAssert.Contains(output, "StartProbe [started]");
            string log = File.ReadAllText(Path.Combine(folder, "marea.log"));
            StringAssert.Contains(log, "Cannot found service: FlightPlanMonitorService");
            // The flight monitor's service loads; its Start logs that the windows cannot open.
            StringAssert.Contains(output, "FlightMonitor Service [stopped]");
            StringAssert.Contains(log, "FlightMonitor cannot start");
        }
    }
}
