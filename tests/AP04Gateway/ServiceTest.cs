using System.Diagnostics;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests.AP04Gateway
{
    [TestClass]
    public class ServiceTest
    {
        /// <summary>
        /// Job 2: the same gateway as AP04GatewayService, started by Marea.exe from its startup.xml
        /// (the container loads it from AP04_Gateway.dll beside Marea.exe).
        /// </summary>
        [TestMethod]
        public void GatewayRunsAsServiceInMarea()
        {
            using (SerialRig rig = new SerialRig())
            {
                File.WriteAllText(Path.Combine(rig.Folder, "startup.xml"), "<startup><service name=\"AP04GatewayService\" start=\"true\"/></startup>");
                File.WriteAllText(Path.Combine(rig.Folder, "network.xml"), "<configuration><local type=\"ip\" address=\"127.0.0.1\" multicast=\"yes\"/></configuration>");
                rig.Start("Marea.exe");
                GatewayTest.Check(rig);
            }
        }

        /// <summary>
        /// Quitting Marea.exe (menu q) while the gateway runs ends it with exit code 0, though the
        /// service cannot be stopped and its serial reader waits on the port.
        /// </summary>
        [TestMethod]
        public void QuitEndsMareaWithTheGatewayServiceRunning()
        {
            using (SerialRig rig = new SerialRig())
            {
                File.WriteAllText(Path.Combine(rig.Folder, "startup.xml"), "<startup><service name=\"AP04GatewayService\" start=\"true\"/></startup>");
                File.WriteAllText(Path.Combine(rig.Folder, "network.xml"), "<configuration><local type=\"ip\" address=\"127.0.0.1\" multicast=\"yes\"/></configuration>");
                Process marea = rig.Start("Marea.exe");
                rig.WaitFrame(f => f[0] == 0xA5 && f[1] == 0x05, "1 Hz");
                marea.StandardInput.Write("q\n");
                marea.StandardInput.Flush();
                Assert.IsTrue(marea.WaitForExit(60000), "Marea.exe did not quit\n" + rig.Output);
                Assert.AreEqual(0, marea.ExitCode, rig.Output);
            }
        }
    }
}
