/*
 * Runs whole Marea.exe processes, each in a fresh folder from ContainerTests.NewFolder, and judges
 * them only by the files their probes write (heard.log, managed.log, updated.txt), polled with
 * Probe.WaitFor. Each test writes one random prefix into every run.txt, so the probes of one test
 * pair up with each other and with no other. All containers of a test get the same free port. Each
 * test finishes them in a finally with the input "q\n", even when an assertion fails. The last
 * test drives PersistentTCPTransport in-process against two local TcpListeners.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
            TalkAndListen("<startup><service name=\"Talker\" start=\"true\"/></startup>");
        }

        /// <summary>
        /// With the gateway on (LinkManager and LocalGateway instead of BasicLinkManager), the
        /// container still serves the other nodes of its local link.
        /// </summary>
        [TestMethod]
        public void GatewayContainerServesItsLocalLink()
        {
            TalkAndListen("<startup><gateway set=\"yes\"/><service name=\"Talker\" start=\"true\"/></startup>");
        }

        /// <summary>
        /// Talker in one Marea.exe (with this startup.xml), Listener in another: the listener hears
        /// the variable and the event, gets the function's value and the file.
        /// </summary>
        private static void TalkAndListen(string talkerStartup)
        {
            // "N" plus 8 hex digits of a new Guid, for example "N3f9a0c1e", is used as Talker's
            // first line and Listener's last line of run.txt.
            string run = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string talker = ContainerTests.NewFolder(talkerStartup);
            string listener = ContainerTests.NewFolder("<startup><service name=\"Listener\" start=\"true\"/></startup>");
            // 30000 bytes of i*13 cut to a byte, so the pattern repeats every 256 values; for
            // example i=20 gives 260, stored as 4.
            byte[] map = Enumerable.Range(0, 30000).Select(i => (byte)(i * 13)).ToArray();
            File.WriteAllBytes(Path.Combine(talker, "map.bin"), map);
            File.WriteAllText(Path.Combine(talker, "run.txt"), run);
            File.WriteAllText(Path.Combine(listener, "run.txt"), run);
            // Both containers are started with the same free port, which they need in order to
            // find each other.
            int port = ContainerTests.FreePort();
            Process a = ContainerTests.StartMarea(talker, port), b = ContainerTests.StartMarea(listener, port);
            string heard = Path.Combine(listener, "heard.log");
            try
            {
                // Listener notes only the first line of each kind, keyed by its first word, so
                // four lines means level, alarm, next and map. No "update" line comes, because the
                // talker folder has no update.txt.
                Assert.IsTrue(Probe.WaitFor(() => File.Exists(heard) && File.ReadAllLines(heard).Length == 4), "heard: " +
                    (File.Exists(heard) ? File.ReadAllText(heard) : "nothing"));
            }
            finally
            {
                // The nested finally still finishes the talker when finishing the listener throws.
                try { ContainerTests.Finish(b, "q\n"); }
                finally { ContainerTests.Finish(a, "q\n"); }
            }
            // The log is checked only after both processes are finished, so nothing more is
            // appended while it is read.
            string log = File.ReadAllText(heard);
            StringAssert.Contains(log, "level ");
            StringAssert.Contains(log, "alarm tick");
            StringAssert.Contains(log, "next 42");
            StringAssert.Contains(log, "map");
            // The fetched received.bin must match map.bin byte for byte.
            CollectionAssert.AreEqual(map, File.ReadAllBytes(Path.Combine(listener, "received.bin")));
        }

        /// <summary>
        /// The listener's file comes from the first of two talkers; when that one leaves, the
        /// listener goes on with the other and hears its updates.
        /// </summary>
        [TestMethod]
        public void AFileConsumerGoesOnWithTheNextPublisherWhenItsOwnLeaves()
        {
            string run = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string talker = "<startup><service name=\"Talker\" start=\"true\"/></startup>";
            string first = ContainerTests.NewFolder(talker), second = ContainerTests.NewFolder(talker);
            string listener = ContainerTests.NewFolder("<startup><service name=\"Listener\" start=\"true\"/></startup>");
            foreach (string folder in new[] { first, second, listener }) File.WriteAllText(Path.Combine(folder, "run.txt"), run);
            // The two map.bin files differ in content and length. Only the second talker gets
            // update.txt, so only its timer updates the file and writes updated.txt.
            File.WriteAllBytes(Path.Combine(first, "map.bin"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(second, "map.bin"), new byte[] { 4, 5 });
            File.WriteAllText(Path.Combine(second, "update.txt"), "");
            int port = ContainerTests.FreePort();
            // The second talker is held back, so the first "map" line can come only from the first
            // talker.
            Process a = ContainerTests.StartMarea(first, port), l = ContainerTests.StartMarea(listener, port), b = null;
            string heard = Path.Combine(listener, "heard.log");
            try
            {
                Assert.IsTrue(Probe.WaitFor(() => File.Exists(heard) && File.ReadAllText(heard).Contains("map")), "no map from the first talker");
                b = ContainerTests.StartMarea(second, port);
                // updated.txt shows that the second talker has published its file and ticked at
                // least once.
                Assert.IsTrue(Probe.WaitFor(() => File.Exists(Path.Combine(second, "updated.txt"))), "the second talker did not start");
                Process leaving = a;
                // a is cleared before Finish, so the finally does not finish the same process a
                // second time.
                a = null;
                ContainerTests.Finish(leaving, "q\n");
                // "update" comes from OnUpdateAvailable, and the first talker never updates its
                // file, so the line must come from the second.
                Assert.IsTrue(Probe.WaitFor(() => File.ReadAllText(heard).Contains("update")), "heard: " + File.ReadAllText(heard));
            }
            finally
            {
                try { ContainerTests.Finish(l, "q\n"); }
                finally
                {
                    // b is null when the test failed before the second talker started.
                    if (b != null) ContainerTests.Finish(b, "q\n");
                    if (a != null) ContainerTests.Finish(a, "q\n");
                }
            }
        }

        [TestMethod]
        public void NodeManagerOfTheOtherContainerListsStartsStopsAndDescribes()
        {
            string run = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Idle starts stopped, so Manager's StartService really starts it, and IsStarted then
            // changes from True to False.
            string managed = ContainerTests.NewFolder("<startup><service name=\"Idle\" start=\"false\"/></startup>");
            string manager = ContainerTests.NewFolder("<startup><service name=\"Manager\" start=\"true\"/></startup>");
            File.WriteAllText(Path.Combine(managed, "run.txt"), run);
            File.WriteAllText(Path.Combine(manager, "run.txt"), run);
            int port = ContainerTests.FreePort();
            Process a = ContainerTests.StartMarea(managed, port), b = ContainerTests.StartMarea(manager, port);
            string log = Path.Combine(manager, "managed.log");
            try
            {
                // Manager appends exactly six lines after its list shows Idle, so waiting for six
                // lines waits for the whole sequence.
                Assert.IsTrue(Probe.WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Length == 6), "managed: " +
                    (File.Exists(log) ? File.ReadAllText(log) : "nothing"));
            }
            finally
            {
                try { ContainerTests.Finish(b, "q\n"); }
                finally { ContainerTests.Finish(a, "q\n"); }
            }
            // Idle's name is "Idle-" plus run.txt, so the description names it with this run's
            // prefix.
            Assert.AreEqual("listed\nstart True\nstarted True\ndescribed Idle-" + run + "\nstop True\nstarted False\n", File.ReadAllText(log));
        }

        /// <summary>
        /// Lends its socket lock, which the resend thread's Send waits for, so both resets come
        /// while the resend runs.
        /// </summary>
        private class HeldTransport : PersistentTCPTransport
        {
            /// <summary>
            /// Port 0 on loopback for the transport's own address.
            /// </summary>
            public HeldTransport() : base(new IpTransportAddress(IPAddress.Loopback, 0, TransportMode.PersistentTCP)) { }
            /// <summary>
            /// Exposes the base class's outSockets so the test can hold its lock and read the
            /// socket kept for each peer.
            /// </summary>
            public object Sockets { get { return outSockets; } }
            public Socket SocketTo(TransportAddress t) { return outSockets[t]; }
        }

        /// <summary>
        /// Two peers reset their connections while the resend runs: each queued frame is resent to
        /// the peer it was sent to.
        /// </summary>
        [TestMethod]
        public void FramesQueuedAfterResetsGoBackToTheirOwnPeers()
        {
            // Port 0 lets the system pick free ports; they are read back from LocalEndpoint.
            TcpListener a = new TcpListener(IPAddress.Loopback, 0), b = new TcpListener(IPAddress.Loopback, 0);
            a.Start();
            b.Start();
            try
            {
                TransportAddress ta = new IpTransportAddress(IPAddress.Loopback, ((IPEndPoint)a.LocalEndpoint).Port, TransportMode.PersistentTCP);
                TransportAddress tb = new IpTransportAddress(IPAddress.Loopback, ((IPEndPoint)b.LocalEndpoint).Port, TransportMode.PersistentTCP);
                HeldTransport transport = new HeldTransport();
                foreach (TransportAddress t in new[] { ta, tb })
                {
                    // The first Send opens a connection. The peer accepts it and closes with
                    // linger 0, which resets it instead of closing gracefully.
                    transport.Send(t, new byte[] { 0 });
                    Socket peer = (t == ta ? a : b).AcceptSocket();
                    peer.LingerState = new LingerOption(true, 0);
                    peer.Close();
                    // A readable socket within 5 s shows that the reset has reached the
                    // transport's socket.
                    Assert.IsTrue(transport.SocketTo(t).Poll(5000000, SelectMode.SelectRead));
                }
                // Both frames are sent while the socket lock is held, so, per the class summary,
                // both resets come while the resend runs.
                lock (transport.Sockets)
                {
                    transport.Send(ta, new byte[] { 1 });
                    transport.Send(tb, new byte[] { 2 });
                }
                // A readable listening socket means a new connection to the second peer is
                // waiting.
                Assert.IsTrue(b.Server.Poll(5000000, SelectMode.SelectRead), "nothing came back to the second peer");
                using (Socket peer = b.AcceptSocket())
                {
                    byte[] frame = new byte[8];
                    int got = 0;
                    peer.ReceiveTimeout = 5000;
                    while (got < frame.Length) got += peer.Receive(frame, got, frame.Length - got, SocketFlags.None);
                    // The last byte must be 2, the payload sent to tb, not the 1 sent to ta.
                    Assert.AreEqual(2, frame[7]);
                }
            }
            finally
            {
                a.Stop();
                b.Stop();
            }
        }
    }
}
