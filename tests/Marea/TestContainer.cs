using System;
using System.IO;
using File = System.IO.File;
using Marea;

namespace Tests
{
    /// <summary>
    /// The one ServiceContainer of the test process (a process-wide singleton), initialized on the
    /// first Get() in a temp working folder: its startup.xml starts no service (NodeManager always
    /// runs) and its network.xml names 127.0.0.1 only, with a broadcast port of its own so that
    /// other containers on this machine are not heard. Start services under test with
    /// svc.Start(container) and stop them with svc.Stop(container) at the end.
    /// </summary>
    public static class TestContainer
    {
        private static ServiceContainer container;

        /// <summary>
        /// The container's working folder (startup.xml, network.xml, marea.log, tmp/).
        /// </summary>
        public static string Folder { get; private set; }

        public static ServiceContainer Get()
        {
            lock (typeof(TestContainer))
            {
                if (container != null) return container;
                Folder = Path.Combine(Path.GetTempPath(), "marea-test-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Folder);
                File.WriteAllText(Path.Combine(Folder, "startup.xml"), "<startup/>");
                File.WriteAllText(Path.Combine(Folder, "network.xml"),
                    "<configuration><local type=\"ip\" address=\"127.0.0.1\" multicast=\"yes\"/></configuration>");
                Transport.broadcastPort = ContainerTests.FreePort();
                string previous = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(Folder);
                try
                {
                    container = ServiceContainer.GetInstance();
                    container.Initialize();
                }
                finally
                {
                    Directory.SetCurrentDirectory(previous);
                }
                return container;
            }
        }
    }
}
