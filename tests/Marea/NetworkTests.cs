using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Marea;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using File = System.IO.File;

namespace Tests
{
    /// <summary>
    /// Two Marea.exe, each in its own working folder on 127.0.0.1, as a user starts them.
    /// </summary>
    [TestClass]
    public class NetworkTests
    {
        [TestMethod]
        public void TwoContainersShareVariablesEventsFunctionsAndFiles()
        {
            string run = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string talker = ContainerTests.NewFolder("<startup><service name=\"Talker\" start=\"true\"/></startup>");
            string listener = ContainerTests.NewFolder("<startup><service name=\"Listener\" start=\"true\"/></startup>");
            byte[] map = Enumerable.Range(0, 30000).Select(i => (byte)(i * 13)).ToArray();
            File.WriteAllBytes(Path.Combine(talker, "map.bin"), map);
            File.WriteAllText(Path.Combine(talker, "run.txt"), run);
            File.WriteAllText(Path.Combine(listener, "run.txt"), run);
            Process a = ContainerTests.StartMarea(talker), b = ContainerTests.StartMarea(listener);
            string heard = Path.Combine(listener, "heard.log");
            try
            {
                Assert.IsTrue(Probe.WaitFor(() => File.Exists(heard) && File.ReadAllLines(heard).Length == 4), "heard: " +
                    (File.Exists(heard) ? File.ReadAllText(heard) : "nothing"));
            }
            finally
            {
                ContainerTests.Finish(b, "q\n");
                ContainerTests.Finish(a, "q\n");
            }
            string log = File.ReadAllText(heard);
            StringAssert.Contains(log, "level ");
            StringAssert.Contains(log, "alarm tick");
            StringAssert.Contains(log, "next 42");
            StringAssert.Contains(log, "map");
            CollectionAssert.AreEqual(map, File.ReadAllBytes(Path.Combine(listener, "received.bin")));
        }
    }
}
