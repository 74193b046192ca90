using System;
using System.Collections.Generic;
using System.IO;
using File = System.IO.File;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Marea;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using CompactVAS;
using Menu = CompactVAS.Menu;
using USAL;
using VirtualAutopilotInterface;

namespace Tests
{
    /// <summary>
    /// CompactVASService (007) started in the test container, its Menu driven through its buttons, the simulator
    /// being the FlightGear stand-in (stubs/FlightGear) that the service starts. Each test runs in a working folder of
    /// its own holding what the service reads there (CompactVASSettings.xml, CompactFlightPlan1.xml). The Menu needs
    /// an X server (the tests run under xvfb-run).
    /// </summary>
    [TestClass]
    public class CompactVASTests
    {
        private string previous;
        private CompactVASService svc;
        private Probe probe;
        private IServiceContainer container;

        [TestInitialize]
        public void StartInOwnFolder()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string folder = Path.Combine(Path.GetTempPath(), "compactvas-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(bin, "CompactFlightPlan1.xml"), Path.Combine(folder, "CompactFlightPlan1.xml"));
            File.WriteAllText(Path.Combine(folder, "CompactVASSettings.xml"),
                "<CompactVASSettings><fgfs>" + Path.Combine(bin, "FlightGear.exe") + "</fgfs></CompactVASSettings>");
            container = TestContainer.Get();
            previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            probe = new Probe("CompactVASProbe");
            foreach (string name in new[] { "ECEPL.uavposition", "ECEPL.uavangles", "ECEPL.vasstate" })
                container.SubscribeVariable(name, probe);
            svc = new CompactVASService();
            svc.Start(container);
        }

        [TestCleanup]
        public void Stop()
        {
            foreach (string name in new[] { "ECEPL.uavposition", "ECEPL.uavangles", "ECEPL.vasstate" })
                container.UnsubscribeVariable(name, probe);
            svc.Stop(container);
            string folder = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(folder, true);
            // The simulator ends once the service has closed its link: wait until its autopilot port is free.
            Assert.IsTrue(Probe.WaitFor(() =>
            {
                try { using (new UdpClient(new IPEndPoint(IPAddress.Loopback, 5554))) return true; }
                catch (SocketException) { return false; }
            }), "the simulator stand-in did not end");
        }

        /// <summary>
        /// Clicks a Menu button on the Menu's thread, after typing text in its file box when given; a fault in the
        /// handler goes where the message loop sends it.
        /// </summary>
        private static void Click(string button, string text = null)
        {
            Menu menu = null;
            Assert.IsTrue(Probe.WaitFor(() => (menu = Application.OpenForms.OfType<Menu>().FirstOrDefault()) != null), "no Menu");
            menu.Invoke((Action)(() =>
            {
                if (text != null) menu.Controls["textBox1"].Text = text;
                try { ((Button)menu.Controls[button]).PerformClick(); }
                catch (Exception e) { Application.OnThreadException(e); }
            }));
        }

        private static string ReadShared(string path)
        {
            using (StreamReader r = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return r.ReadToEnd();
        }

        private List<T> Values<T>(string name)
        {
            return probe.Received.Where(r => r.Key == name).Select(r => (T)r.Value).ToList();
        }

        [TestMethod]
        public void PlayPublishesThePositionsAndAnglesFromTheSimulator()
        {
            Click("PLAY");
            Click("ok");
            Assert.IsTrue(Probe.WaitFor(() => Values<Angles>("ECEPL.uavangles").Count >= 5), "no angles");
            Assert.AreEqual(VasStateType.Ok, Values<VasStates>("ECEPL.vasstate").Single().vasStateType);
            // The stand-in starts where the service tells it to: 41.837307 N, 2.0634406 E, 5000 ft, heading 60.
            Position first = Values<Position>("ECEPL.uavposition").First();
            Assert.AreEqual(41.837307 * Math.PI / 180, first.Latitude, 1e-5);
            Assert.AreEqual(2.0634406 * Math.PI / 180, first.Longitude, 1e-5);
            Assert.AreEqual(1524, first.Altitude, 5);
            Assert.AreEqual(60 * Math.PI / 180, Values<Angles>("ECEPL.uavangles").First().Yaw, 0.01);
        }

        [TestMethod]
        public void PlayFliesTheFlightPlanThroughTheSimulator()
        {
            Click("PLAY");
            Click("ok");
            // Waypoint 0 of CompactFlightPlan1.xml lies about east (course 88 degrees): the headings sent to the
            // simulator turn it there from its start heading of 60.
            double deg = 180 / Math.PI;
            Assert.IsTrue(Probe.WaitFor(() => Values<Angles>("ECEPL.uavangles").Any(a => a.Yaw * deg > 85)), "did not turn");
            Assert.IsTrue(Probe.WaitFor(() => Math.Abs(Values<Angles>("ECEPL.uavangles").Last().Yaw * deg - 88) < 2), "not on course");
        }

        [TestMethod]
        public void PlayAndRecordWritesEverySampleToTheNamedFile()
        {
            Click("PLAYRECORD");
            Click("ok", "flight");
            Assert.IsTrue(Probe.WaitFor(() => Values<Position>("ECEPL.uavposition").Count >= 10), "no positions");
            svc.Stop(container);
            string[] lines = File.ReadAllLines("flight.txt");
            Assert.IsTrue(Probe.WaitFor(() => Values<Position>("ECEPL.uavposition").Count + Values<Angles>("ECEPL.uavangles").Count == lines.Length));
            List<Position> published = Values<Position>("ECEPL.uavposition");
            List<Angles> angles = Values<Angles>("ECEPL.uavangles");
            for (int i = 0; i < published.Count; i++)
            {
                StringAssert.Contains(lines[2 * i], "/uavposition/" + published[i].Latitude + " " + published[i].Longitude + " ");
                StringAssert.EndsWith(lines[2 * i + 1], "/uavangles/" + angles[i].Roll + " " + angles[i].Pitch + " " + angles[i].Yaw);
            }
        }

        [TestMethod]
        public void ReplayReportsABadFileNameThenPublishesTheRecording()
        {
            File.WriteAllText("recorded.txt", "100/uavposition/0.73 0.036 1524 0\n100/uavangles/0.1 0.02 1.5\n\n" +
                "300/uavposition/0.74 0.037 1500 0\n300/uavangles/0.2 0.03 1.6\n");
            Click("REPLAY");
            // A file that is not there is reported in the log, and the Menu stays to take another name.
            Click("ok", "nosuchfile");
            Assert.IsTrue(Probe.WaitFor(() => ReadShared(Path.Combine(TestContainer.Folder, "marea.log")).Contains("nosuchfile.txt")));
            Click("ok", "recorded");
            Assert.IsTrue(Probe.WaitFor(() => probe.Received.Count == 4), "not replayed");
            CollectionAssert.AreEqual(new[] { 0.73, 0.74 }, Values<Position>("ECEPL.uavposition").Select(p => p.Latitude).ToArray());
            CollectionAssert.AreEqual(new[] { 1524f, 1500f }, Values<Position>("ECEPL.uavposition").Select(p => p.Altitude).ToArray());
            CollectionAssert.AreEqual(new[] { 1.5f, 1.6f }, Values<Angles>("ECEPL.uavangles").Select(a => a.Yaw).ToArray());
        }
    }
}
