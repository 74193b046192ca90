using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using File = System.IO.File;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Marea.Proprietary.AP04GCS02;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using USAL;
using VirtualAutopilotInterface;

namespace Tests.VirtualAutopilot
{
    /// <summary>
    /// The VAS (020) with each back end that ApProperties.xml's model names, each against a stand-in on
    /// 127.0.0.1: the FlightGear stand-in program (stubs/FlightGear), small Paparazzi and Rover servers
    /// played here, and the AP04 CPU side of AP04Relay in this process.
    /// </summary>
    [TestClass]
    public class VirtualAutopilotTests
    {
        /// <summary>
        /// Numbers parsed from the service's text are read with the invariant culture, so a '.'
        /// decimal point parses the same under any locale.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static int FreeUdpPort()
        {
            // Binding to port 0 lets the OS pick a port. The socket closes on return, so the port
            // is only likely, not certainly, still free when the service binds it.
            using (UdpClient u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)u.Client.LocalEndPoint).Port;
        }

        /// <summary>
        /// The text a stand-in read from the VAS, kept as it arrives.
        /// </summary>
        sealed class Heard
        {
            /// <summary>
            /// The builder is also the lock. Text returns a snapshot, so polling predicates never
            /// see a half-appended chunk while the reader thread writes.
            /// </summary>
            readonly StringBuilder text = new StringBuilder();
            public void Add(string s) { lock (text) text.Append(s); }
            public string Text { get { lock (text) return text.ToString(); } }
        }

        static void Read(Stream s, Heard heard)
        {
            byte[] buffer = new byte[4096];
            int n;
            // The loop ends when Read returns 0 at end of stream. An IOException or
            // ObjectDisposedException from the socket closing at test end also ends it quietly.
            try { while ((n = s.Read(buffer, 0, buffer.Length)) > 0) heard.Add(Encoding.ASCII.GetString(buffer, 0, n)); }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        [TestMethod]
        public void FlightGearFliesTheWaypointsTheHoldsAndByHand()
        {
            // A unique temporary folder per run keeps runs from sharing the config file.
            string folder = Path.Combine(Path.GetTempPath(), "vas-fg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The two FreeUdpPort calls pick the telemetry and autopilot ports separately.
            File.WriteAllText(Path.Combine(folder, "FlightGear.config"), "origin AIR\nexe-path " +
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlightGear.exe") + "\ntelemetry-port " + FreeUdpPort() +
                "\nautopilot-port " + FreeUdpPort() + "\nfg-ip 127.0.0.1\nlat 41.66\nlon -1.0\naltitude 3000\nvc 100\n");
            string previous = Directory.GetCurrentDirectory();
            // The finally restores the previous working folder even if the constructor throws. The
            // test therefore relies on FlightGear.config being read during construction.
            Directory.SetCurrentDirectory(folder);   // FlightGear.config is read from the working folder
            VasRig rig;
            try { rig = new VasRig(1); }
            finally { Directory.SetCurrentDirectory(previous); }
            using (rig)
            {
                rig.State(VasStateType.CONFIGURE_AND_CHECK);
                // CONFIGURE_AND_CHECK is requested and CONFIGURE_CHECK is the state expected back.
                Assert.IsTrue(rig.HeardState(VasStateType.CONFIGURE_CHECK));
                // Latitude is published in radians; here it is converted to degrees and must be
                // within 0.05 of 41.66.
                Assert.IsTrue(rig.Heard<Position>("uavposition", p => Math.Abs(p.Latitude * 180 / Math.PI - 41.66) < 0.05), "telemetry");
                Assert.IsTrue(rig.Heard<Speed>("airspeed", s => s.Ind_speed > 50));

                // The waypoints come once the VAS navigates, as 010 sends them.
                foreach (VasStateType s in new[] { VasStateType.PARKING, VasStateType.AUTO_TAXI, VasStateType.AUTO_TAKEOFF, VasStateType.WAYPOINT_NAVIGATION })
                    rig.State(s);
                // The states are sent in order without waiting, and only the last one is checked.
                Assert.IsTrue(rig.HeardState(VasStateType.WAYPOINT_NAVIGATION));
                // Counting position frames before any waypoint and waiting for more than three new
                // ones shows that telemetry keeps flowing while the queue is empty.
                Func<int> positions = () => rig.Ground.Received.Count(r => r.Key == VasRig.Ident + ".uavposition");
                int frames = positions();
                Assert.IsTrue(Probe.WaitFor(() => positions() > frames + 3), "telemetry goes on with no waypoint yet");
                rig.Fire(VasRig.Wp(1, 41.67, -1.0));
                rig.Fire(VasRig.Wp(2, 41.68, -0.99));
                rig.Fire(VasRig.Wp(3, 41.67, -0.98));
                rig.Fire(VasRig.Wp(4, 41.66, -0.99));
                // The first waypoint is reached: the next one becomes current.
                Assert.IsTrue(rig.Heard<id_wp>("CurrentWaypoint", id => id.id_ref == 2), "waypoint reached");

                rig.State(VasStateType.HOLD);
                rig.Set("newUavAltitude", new Altitude(3300));
                // The target is 3300 from a 3000 start; anything above 3150 counts as climbing.
                Assert.IsTrue(rig.Heard<Position>("uavposition", p => p.Altitude > 3150), "altitude hold");

                rig.State(VasStateType.MANUAL_NAVIGATION);
                rig.Set("deflectionSurfaceControl", new SetDeflecSurfCont(10000, 0, 0, 6000));
                Assert.IsTrue(rig.Heard<Angles>("uavangles", a => a.Roll > 0.3), "flown by hand");
            }
        }

        [TestMethod]
        public void PaparazziGetsWaypointAndStateLinesAndItsTelemetryIsPublished()
        {
            // A fixed port, not a free one, so the service's connection has to reach exactly this
            // listener.
            TcpListener server = new TcpListener(IPAddress.Loopback, 5508);
            server.Start();
            Heard heard = new Heard();
            NetworkStream link = null;
            // link is set only after a connection is accepted. If the listener stops first, the
            // SocketException ends the thread.
            new Thread(() =>
            {
                try { link = server.AcceptTcpClient().GetStream(); }
                catch (SocketException) { return; }
                Read(link, heard);
            }) { IsBackground = true }.Start();
            try
            {
                using (VasRig rig = new VasRig(2))
                {
                    rig.State(VasStateType.CONFIGURE_AND_CHECK);
                    Assert.IsTrue(rig.HeardState(VasStateType.CONFIGURE_CHECK));
                    rig.Fire(VasRig.Wp(1, 41.67, -1.0));
                    rig.Fire(VasRig.Wp(2, 41.68, -0.99));
                    // Tab-separated N lines carry the slot, latitude and longitude in degrees, and
                    // altitude. Waypoint ids 1 and 2 land in slots 0 and 1. The heard text is the
                    // failure message.
                    Assert.IsTrue(Probe.WaitFor(() => heard.Text.Contains("N\t0\t41.67\t-1\t3000\n") && heard.Text.Contains("N\t1\t41.68\t-0.99\t3000\n")), heard.Text);

                    foreach (VasStateType s in new[] { VasStateType.PARKING, VasStateType.AUTO_TAXI, VasStateType.AUTO_TAKEOFF,
                        VasStateType.WAYPOINT_NAVIGATION, VasStateType.DIRECTED })
                        rig.State(s);
                    // A state change leaves as an S line with the state's name.
                    Assert.IsTrue(Probe.WaitFor(() => heard.Text.Contains("S\tDIRECTED\n")), heard.Text);
                    Assert.IsTrue(rig.HeardState(VasStateType.DIRECTED));

                    // The asserts below tie 41.7 and 3100 to the T line, north 3, east 4 and
                    // airspeed 90 to the W line, and slot 0 in the R line to waypoint id 2
                    // becoming current.
                    byte[] lines = Encoding.ASCII.GetBytes("T\t0\t41.7\t-1.1\t3100\t95\t12\nW\t3\t4\t90\nR\t0\n");
                    // link is already set here, because the waypoint lines above were read through
                    // it.
                    link.Write(lines, 0, lines.Length);
                    Assert.IsTrue(rig.Heard<Position>("uavposition", p => Math.Abs(p.Latitude * 180 / Math.PI - 41.7) < 1e-6 && p.Altitude == 3100));
                    Assert.IsTrue(rig.Heard<Speed>("airspeed", s => s.Ind_speed == 90));
                    Assert.IsTrue(rig.Heard<WindEstimated>("windestimated", w => w.North == 3 && w.East == 4));
                    // Slot 0 reached: the waypoint in slot 1 is current.
                    Assert.IsTrue(rig.Heard<id_wp>("CurrentWaypoint", id => id.id_ref == 2));
                }
            }
            finally
            {
                // Stopping the listener also ends the accept thread if no connection ever came.
                server.Stop();
            }
        }

        [TestMethod]
        public void MareaExeStartsTheVasAndAGroundStationFliesItThroughThePaparazziStandIn()
        {
            // Selects model 2 before the container process starts and reads the settings.
            VasRig.WriteSettings(2, "");
            string folder = ContainerTests.NewFolder("<startup><service name=\"VirtualAutopilotService\" start=\"true\"/>" +
                "<service name=\"VasGround\" start=\"true\"/></startup>");
            File.WriteAllText(Path.Combine(folder, "ground.txt"), "41.662 -1.0\n41.664 -1.0\n");
            // Standard output is redirected so the test can block on the process's first line.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Paparazzi.exe") +
                "\" --lat=41.66 --lon=-1.0 --ias=40");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            Process paparazzi = Process.Start(psi);
            string heard = Path.Combine(folder, "heard.log");
            try
            {
                // ReadLine blocks until the first line arrives, so the container starts only after
                // the process reports that it is waiting.
                StringAssert.Contains(paparazzi.StandardOutput.ReadLine(), "waiting for the VAS");
                Process marea = ContainerTests.StartMarea(folder);
                try
                {
                    Assert.IsTrue(Probe.WaitFor(() => File.Exists(heard) && File.ReadAllText(heard).Contains("current 2")),
                        File.Exists(heard) ? File.ReadAllText(heard) : "nothing heard");
                }
                finally
                {
                    // Runs in finally so the container is shut down even when the wait above
                    // fails; the log is read only afterwards.
                    ContainerTests.Finish(marea, "q\n");
                }
                string log = File.ReadAllText(heard);
                StringAssert.Contains(log, "configured");
                StringAssert.Contains(log, "position 41.66");
                // The process is given 20 s to exit after the container has gone.
                Assert.IsTrue(paparazzi.WaitForExit(20000), "the stand-in ends with the VAS's link");
            }
            finally
            {
                // Kill only when still running, so a failed test leaves no process behind.
                if (!paparazzi.HasExited) paparazzi.Kill();
            }
        }

        /// <summary>
        /// A Rover telemetry datagram (203 bytes): latitude and longitude (radians) at 6 and 14, the
        /// current waypoint index at 182.
        /// </summary>
        static byte[] RoverTelemetry(double latDeg, double lonDeg, int wpIndex)
        {
            // All other bytes stay zero. BitConverter writes in the platform's byte order.
            byte[] d = new byte[203];
            BitConverter.GetBytes(latDeg * Math.PI / 180).CopyTo(d, 6);
            BitConverter.GetBytes(lonDeg * Math.PI / 180).CopyTo(d, 14);
            BitConverter.GetBytes(wpIndex).CopyTo(d, 182);
            return d;
        }

        [TestMethod]
        public void RoverGetsScriptCommandsAndServoPacketsAndItsTelemetryIsPublished()
        {
            // TCP and UDP may share port 27015 because they are different protocols. Telemetry
            // goes out to 27016.
            TcpListener server = new TcpListener(IPAddress.Loopback, 27015);
            server.Start();
            UdpClient servos = new UdpClient(new IPEndPoint(IPAddress.Loopback, 27015));
            UdpClient telemetry = new UdpClient();
            Heard heard = new Heard();
            // A concurrent queue, because the receive thread enqueues while the test thread scans
            // with Any.
            ConcurrentQueue<byte[]> packets = new ConcurrentQueue<byte[]>();
            new Thread(() =>
            {
                try { Read(server.AcceptTcpClient().GetStream(), heard); }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
            new Thread(() =>
            {
                IPEndPoint from = null;
                // Receive blocks until a datagram arrives. Closing servos in the finally throws
                // here and ends the loop.
                try { while (true) packets.Enqueue(servos.Receive(ref from)); }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            try
            {
                // The Rover's start runs its script: here a program that ends at once, since this test plays the Rover.
                using (VasRig rig = new VasRig(3, "/bin/true"))
                {
                    rig.State(VasStateType.CONFIGURE_AND_CHECK);
                    Assert.IsTrue(rig.HeardState(VasStateType.CONFIGURE_CHECK));
                    // Commands are NUL-terminated, and the first one must clear the waypoint list.
                    Assert.IsTrue(Probe.WaitFor(() => heard.Text.StartsWith("objFMC.ClearWaypointList();\0")), heard.Text);
                    Assert.IsTrue(Probe.WaitFor(() => packets.Any(p => p.Length == 14)), "first UDP packet");

                    rig.Fire(VasRig.Wp(1, 41.51, 1.9));
                    rig.Fire(VasRig.Wp(2, 41.51, 1.91));
                    Assert.IsTrue(Probe.WaitFor(() => heard.Text.Contains("AddWaypoint_FlyToTrack(1,")), heard.Text);
                    // 0.01 degree north of the frame's origin is about 3650 ft north.
                    string[] first = heard.Text.Split('\0').First(c => c.StartsWith("objFMC.AddWaypoint_FlyToTrack(0,")).Split('(', ',');
                    Assert.AreEqual(3650, double.Parse(first[2], Inv), 20);
                    Assert.AreEqual(0, double.Parse(first[3], Inv), 1);

                    // The last datagram carries index 1, and the test expects id 2, the second
                    // waypoint fired, to become current.
                    foreach (int index in new[] { -1, 0, 1 })
                    {
                        byte[] d = RoverTelemetry(41.505, 1.905, index);
                        telemetry.Send(d, d.Length, new IPEndPoint(IPAddress.Loopback, 27016));
                    }
                    Assert.IsTrue(rig.Heard<Position>("uavposition", p => Math.Abs(p.Latitude * 180 / Math.PI - 41.505) < 1e-9));
                    Assert.IsTrue(rig.Heard<id_wp>("CurrentWaypoint", id => id.id_ref == 2), "the rover went on to its second waypoint");

                    rig.State(VasStateType.PARKING);
                    // The expected results are throttle 0.5 and steering -0.5 in the script text,
                    // and 0.5 as the double at offset 22 of a 34-byte UDP packet.
                    rig.Set("deflectionSurfaceControl", new SetDeflecSurfCont(10750, 0, 0, 9216));
                    Assert.IsTrue(Probe.WaitFor(() => heard.Text.Contains("objModem2GS.m_cs_thr_m1p1=0.5;\0objModem2GS.m_cs_steerF_m1p1=-0.5;")), heard.Text);
                    Assert.IsTrue(Probe.WaitFor(() => packets.Any(p => p.Length == 34 && BitConverter.ToDouble(p, 22) == 0.5)), "servo packet");
                }
            }
            finally
            {
                // Closing the listener and both sockets ends the two receive threads.
                server.Stop();
                servos.Close();
                telemetry.Close();
            }
        }

        /// <summary>
        /// The AP04 CPU's side of AP04Relay: every packet the VAS sends to the CPU, in order.
        /// </summary>
        static readonly BlockingCollection<Packet> ToCpu = new BlockingCollection<Packet>();
        /// <summary>
        /// One reader thread per process serves every model 4 test; the lock on ToCpu keeps two
        /// tests from starting two threads.
        /// </summary>
        static Thread cpu;

        static void DrainRelay()
        {
            lock (ToCpu)
                if (cpu == null)
                {
                    // The thread never stops on its own; as a background thread it does not keep
                    // the process alive.
                    cpu = new Thread(() => { while (true) ToCpu.Add(AP04Relay.GetInstance().GetCPUPacket()); }) { IsBackground = true };
                    cpu.Start();
                }
            Packet p;
            // Discards packets left over from earlier tests so this test sees only its own.
            while (ToCpu.TryTake(out p)) { }
        }

        static Guidance NextGuidance(GuidancePacket type)
        {
            Packet p;
            // Each wait lasts up to 20 s. Packets of other types are taken and lost, so later
            // calls cannot find them, and calls must come in the order the packets are sent.
            while (ToCpu.TryTake(out p, 20000))
                if (p is Guidance && ((Guidance)p).type == type) return (Guidance)p;
            // Assert.Fail throws; the return only satisfies the compiler.
            Assert.Fail("no " + type + " packet");
            return null;
        }

        [TestMethod]
        public void Ap04TelemetryIsPublishedAndEveryCommandLeavesAsItsPacket()
        {
            DrainRelay();
            AP04Relay relay = AP04Relay.GetInstance();
            using (VasRig rig = new VasRig(4))
            {
                rig.State(VasStateType.CONFIGURE_AND_CHECK);
                Assert.IsTrue(rig.HeardState(VasStateType.CONFIGURE_CHECK));

                // Per the asserts below, t5 carries latitude and longitude doubles at 0 and 8,
                // altitude 900 as a float at 16, and airspeed 30 as a float at 32.
                byte[] t5 = new byte[48];
                BitConverter.GetBytes(41.6 * Math.PI / 180).CopyTo(t5, 0);
                BitConverter.GetBytes(2.1 * Math.PI / 180).CopyTo(t5, 8);
                BitConverter.GetBytes(900f).CopyTo(t5, 16);
                BitConverter.GetBytes(30f).CopyTo(t5, 32);
                byte[] t1 = new byte[17];
                // North wind 5 as a float at 0; byte 12 is the mode.
                BitConverter.GetBytes(5f).CopyTo(t1, 0);
                t1[12] = 3;   // AUTOMATIC
                // Sent again every 200 ms, as the CPU sends its telemetry.
                using (new Timer(_ =>
                {
                    relay.SetCPUPacket(new HighLevelTMTC { type = HighLevelTMTCPacket.T5Hz_A, data = t5 });
                    relay.SetCPUPacket(new HighLevelTMTC { type = HighLevelTMTCPacket.T1Hz_A, data = t1 });
                }, null, 0, 200))
                {
                    Assert.IsTrue(rig.Heard<Position>("uavposition", p => Math.Abs(p.Latitude * 180 / Math.PI - 41.6) < 1e-9 && p.Altitude == 900));
                    Assert.IsTrue(rig.Heard<Speed>("airspeed", s => s.Ind_speed == 30));
                    Assert.IsTrue(rig.Heard<WindEstimated>("windestimated", w => w.North == 5));
                }

                rig.Fire(VasRig.Wp(1, 41.61, 2.1, 950));
                Guidance wp = NextGuidance(GuidancePacket.SET_WP);
                // A SET_WP packet is 25 bytes: latitude double at 1, altitude float at 17, id int
                // at 21. Byte 0 is not checked.
                Assert.AreEqual(25, wp.data.Length);
                Assert.AreEqual(41.61 * Math.PI / 180, BitConverter.ToDouble(wp.data, 1), 1e-12);
                Assert.AreEqual(950f, BitConverter.ToSingle(wp.data, 17));
                Assert.AreEqual(1, BitConverter.ToInt32(wp.data, 21));

                rig.Set("newMainRwy", new Runway { Latitude = 0.7, Longitude = 0.03, Altitude = 120, Heading = 90 });
                // A SET_RWY packet is 24 bytes, with latitude as a double at 0 and heading as a
                // float at 20. The runway is also published back as MainRwy.
                Guidance rwy = NextGuidance(GuidancePacket.SET_RWY);
                Assert.AreEqual(24, rwy.data.Length);
                Assert.AreEqual(0.7, BitConverter.ToDouble(rwy.data, 0));
                Assert.AreEqual(90f, BitConverter.ToSingle(rwy.data, 20));
                Assert.IsTrue(rig.Heard<Runway>("MainRwy", r => r.Heading == 90));

                rig.Set("newUavSpeed", new Speed(25, 28));
                // Speed(25, 28) produces a SET_IAS of 28, the second argument.
                Assert.AreEqual(28f, BitConverter.ToSingle(NextGuidance(GuidancePacket.SET_IAS).data, 0));
                rig.Set("newUavAltitude", new Altitude(1000));
                Assert.AreEqual(1000f, BitConverter.ToSingle(NextGuidance(GuidancePacket.SET_ALT).data, 0));
                rig.Set("newUavBearing", new Bearing(1.5f));
                Assert.AreEqual(1.5f, BitConverter.ToSingle(NextGuidance(GuidancePacket.SET_BRG).data, 0));

                // HOLD: the VAS lays out the hold waypoints and sets the AP04 to AUTOMATIC.
                foreach (VasStateType s in new[] { VasStateType.PARKING, VasStateType.AUTO_TAXI, VasStateType.AUTO_TAKEOFF,
                    VasStateType.WAYPOINT_NAVIGATION, VasStateType.HOLD })
                    rig.State(s);
                // After HOLD the mode byte is 3, the same value t1 used for AUTOMATIC.
                CollectionAssert.AreEqual(new byte[] { 3 }, NextGuidance(GuidancePacket.SET_MODE).data);

                rig.State(VasStateType.MANUAL_NAVIGATION);
                rig.Set("deflectionSurfaceControl", new SetDeflecSurfCont(16384, 0, 0, 32768));
                Packet p;
                HighLevelTMTC control = null;
                while (control == null && ToCpu.TryTake(out p, 20000)) control = p as HighLevelTMTC;
                Assert.IsNotNull(control, "no control packet");
                Assert.AreEqual(HighLevelTMTCPacket.CONTROL, control.type);
                // The int16 values at offsets 0 and 6 must match within 1.
                Assert.AreEqual(3926, BitConverter.ToInt16(control.data, 0), 1);
                Assert.AreEqual(31415, BitConverter.ToInt16(control.data, 6), 1);

                rig.Set("clearWps", 1);
                // CLEAR_FP carries no data.
                Assert.AreEqual(0, NextGuidance(GuidancePacket.CLEAR_FP).data.Length);
            }
        }

        [TestMethod]
        public void ConsoleListsTheFlightPlanHoldAndVasQueuesAsWaypointsComeAndGo()
        {
            // Model 4 again, so the shared reader keeps taking what the service sends toward the
            // CPU.
            DrainRelay();
            using (VasRig rig = new VasRig(4))
            {
                // A mission waypoint (no leg, no stage) is discarded by an equal copy of its id.
                rig.Fire(new Waypoint(new id_wp(5, "", ""), 0.72, 0.036, 900, 30));
                // Painted returns -1 until the console is open, so WaitFor keeps polling until it
                // is shown.
                Assert.IsTrue(Probe.WaitFor(() => VasRig.Painted("Mission waypoints") == 1));
                rig.Set("DiscardWP", new id_wp(5, "", ""));
                Assert.IsTrue(Probe.WaitFor(() => VasRig.Painted("Mission waypoints") == 0));

                rig.Fire(VasRig.Wp(11, 41.61, 2.1));
                rig.Fire(VasRig.Wp(12, 41.62, 2.1));
                // Flight-plan waypoints show in both the Flight plan and Autopilot queues.
                // Discarding id 11 with its leg and stage removes one from each.
                Assert.IsTrue(Probe.WaitFor(() => VasRig.Painted("Flight plan") == 2 && VasRig.Painted("Autopilot") == 2));
                rig.Set("DiscardWP", new id_wp(11, "L1", "S1"));
                Assert.IsTrue(Probe.WaitFor(() => VasRig.Painted("Flight plan") == 1 && VasRig.Painted("Autopilot") == 1));

                foreach (VasStateType s in new[] { VasStateType.CONFIGURE_AND_CHECK, VasStateType.PARKING, VasStateType.AUTO_TAXI,
                    VasStateType.AUTO_TAKEOFF, VasStateType.WAYPOINT_NAVIGATION, VasStateType.HOLD })
                    rig.State(s);
                // Entering HOLD paints four hold waypoints.
                Assert.IsTrue(Probe.WaitFor(() => VasRig.Painted("Hold waypoints") == 4));
                rig.State(VasStateType.MANUAL_NAVIGATION);
                rig.Set("clearWps", 1);
                Assert.IsTrue(Probe.WaitFor(() => VasRig.Painted("Flight plan") == 0 && VasRig.Painted("Autopilot") == 0));
            }
        }

        [TestMethod]
        public void ClearingTheWaypointsInHoldLeavesTheVasQueueEmpty()
        {
            DrainRelay();
            using (VasRig rig = new VasRig(4))
            {
                foreach (VasStateType s in new[] { VasStateType.CONFIGURE_AND_CHECK, VasStateType.PARKING, VasStateType.AUTO_TAXI,
                    VasStateType.AUTO_TAKEOFF, VasStateType.WAYPOINT_NAVIGATION, VasStateType.HOLD })
                    rig.State(s);
                Assert.IsTrue(Probe.WaitFor(() => VasRig.Painted("Hold waypoints") == 4));
                // In HOLD the VAS queue is filled from the hold waypoints, one slot of the eight per
                // new waypoint, so eight fill it whatever slot is next; clearWps leaves it empty. Twice,
                // so that the clear meets a hold waypoint next at least once.
                for (int round = 0; round < 2; round++)
                {
                    for (int id = 20; id < 28; id++)
                        rig.Fire(VasRig.Wp(id, 41.61, 2.1));
                    // Eight waypoints go in, but only 3 show, matching the queue_length of 3 that
                    // VasRig.WriteSettings writes.
                    Assert.IsTrue(Probe.WaitFor(() => VasRig.Painted("Autopilot") == 3));
                    rig.Set("clearWps", 1);
                    // A non-zero count after the clear means the queue was refilled from the hold
                    // waypoints.
                    Assert.IsTrue(Probe.WaitFor(() => VasRig.Painted("Autopilot") == 0), "the queue is refilled");
                }
            }
        }

        [TestMethod]
        public void AWaypointSlotFilledByNumberIsReadAndRemoved()
        {
            // The list is built with 3 slots, and the test expects slot 1 to hold id 7 after
            // Add(1, 7), with Remove(1) then succeeding.
            global::VirtualAutopilot.ListAP list = new global::VirtualAutopilot.ListAP(3);
            Assert.IsTrue(list.Add(1, 7));
            Assert.AreEqual(7, list.get_id_VAS(1).id_ref);
            Assert.IsTrue(list.Remove(1));
        }
    }
}
