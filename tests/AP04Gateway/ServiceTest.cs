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
    }
}
