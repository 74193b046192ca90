/*
 * Starts the autopilot service once per test class against a simulator process and checks what it
 * publishes and sends. A UDP relay sits on the autopilot port, and a probe service subscribes to
 * the service's variables. Each test drives the service through the container with Command, which
 * does not return until the service has reacted. Tests start with Reset, which leans on shared
 * state left by earlier tests: the service, its waypoint queue and the simulator's flight.
 * Positions and angles are compared in radians, and the relay's autopilot lines in degrees.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using File = System.IO.File;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Marea;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using USAL;
using VirtualAutopilotInterface;
using VirtualAutopilotLite;

namespace Tests
{
    /// <summary>
    /// VirtualAutopilotLiteService (022) in the test container, flying the FlightGear stand-in: one service for the
    /// class (its global area is process-wide), commanded and observed by a probe under the ident of VASSettings.xml.
    /// </summary>
    [TestClass]
    public class VirtualAutopilotLiteTests
    {
        /// <summary>
        /// Prefix of every variable name the service publishes or accepts; the probe strips it back
        /// off, so "ECEPL.uavposition" is recorded as "uavposition".
        /// </summary>
        const string Ident = "ECEPL.";
        /// <summary>
        /// Lat0 and Lon0 are in degrees for the simulator and config. KmToRad divides by a 6371 km
        /// Earth radius to turn a distance into radians of arc.
        /// </summary>
        const double Lat0 = 41.66, Lon0 = -1.0, KmToRad = 1 / 6371.0;
        static ServiceContainer container;
        static VirtualAutopilotLiteService vas;
        static VasProbe probe;
        static Process simulator;
        static UdpClient relay;
        /// <summary>
        /// lastLine and lines are written by the relay thread under lock(relay).
        /// </summary>
        static string lastLine;
        static int lines;

        /// <summary>
        /// Records what the service publishes, copying the values it keeps changing in place.
        /// </summary>
        class VasProbe : IService
        {
            /// <summary>
            /// Guarded by lock(Seen) because the container delivers variables on other threads; it
            /// is appended in arrival order and never cleared, so indexes taken from Count stay
            /// valid as marks.
            /// </summary>
            public readonly List<KeyValuePair<string, object>> Seen = new List<KeyValuePair<string, object>>();

            /// <summary>
            /// Registering makes the probe a container service, so it can subscribe and the
            /// container can hand it variable changes.
            /// </summary>
            public bool Start(IServiceContainer c) { c.RegisterService(this); return true; }
            public bool Stop(IServiceContainer c) { c.UnregisterService(this); return true; }
            public void EventFired(string id, object value) { }
            public object FunctionCall(string id, object[] parameters) { return null; }

            public void VariableChanged(string id, object value)
            {
                Position p = value as Position;
                Angles a = value as Angles;
                Speed s = value as Speed;
                Time t = value as Time;
                // Mutable telemetry objects are copied field by field. Time is reduced to its
                // float and VasStates to its enum, which is why Values<float>("missiontime") and
                // Values<VasStateType>("vasstate") can cast directly.
                object copy = p != null ? new Position(p.Latitude, p.Longitude, p.Altitude, p.Press_Altitude)
                    : a != null ? new Angles(a.Roll, a.Pitch, a.Yaw) : s != null ? new Speed(s.Ind_speed, s.True_speed)
                    : t != null ? (object)t.Timef : value is VasStates ? ((VasStates)value).vasStateType : value;
                lock (Seen) Seen.Add(new KeyValuePair<string, object>(id.Substring(Ident.Length), copy));
            }

            public ServiceDescription GetDescription()
            {
                ServiceDescription d = new ServiceDescription();
                d.Name = "VasProbe";
                // Lists, under the ident prefix, the command variables and the newWp event that
                // the tests send through the container on the probe's behalf.
                d.Variables = new[] { "ChangeVasState", "deflectionSurfaceControl", "clearWps", "DiscardWP", "newUavSpeed",
                    "newUavAltitude", "newUavBearing" }.Select(n => new VariableDescription { Name = Ident + n }).ToArray();
                d.Events = new[] { new EventDescription { Name = Ident + "newWp" } };
                return d;
            }

            public int Count { get { lock (Seen) return Seen.Count; } }

            public List<T> Values<T>(string name, int from = 0)
            {
                // Skips the first from entries, so a mark taken earlier limits the result to later
                // arrivals; the cast throws if T does not match what was recorded.
                lock (Seen) return Seen.Skip(from).Where(kv => kv.Key == name).Select(kv => (T)kv.Value).ToList();
            }
        }

        /// <summary>
        /// Binds port 0 so the OS picks a free loopback UDP port, then disposes the socket and
        /// returns only the number.
        /// </summary>
        static int FreeUdpPort()
        {
            using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        /// <summary>
        /// Polls every 50 ms until the condition holds or the deadline passes. The condition is
        /// checked at least once, so a condition already true returns at once.
        /// </summary>
        static bool Until(Func<bool> condition, int seconds = 60)
        {
            DateTime limit = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > limit) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Starts the service as the container does (description, then Start) with a FlightGear.config of free ports
        /// in its working folder, and a simulator already flying twenty times faster than real time.
        /// </summary>
        [ClassInitialize]
        public static void StartService(TestContext context)
        {
            // The config must exist before the service is built, because the service reads it from
            // the current directory.
            container = TestContainer.Get();
            string folder = Path.Combine(TestContainer.Folder, "vaslite");
            Directory.CreateDirectory(folder);
            string exe = typeof(FlightGear.Program).Assembly.Location;
            // Telemetry flows directly from simulator to service. The service is told the relay's
            // port as autopilot-port, so its commands pass through Relay before reaching the
            // simulator's autopilot input.
            int telemetry = FreeUdpPort(), autopilot = FreeUdpPort();
            relay = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            new Thread(() => Relay(autopilot)) { IsBackground = true }.Start();
            File.WriteAllText(Path.Combine(folder, "FlightGear.config"), "origin AIR\nexe-path " + exe + "\ntelemetry-port " + telemetry +
                "\nautopilot-port " + ((IPEndPoint)relay.Client.LocalEndPoint).Port + "\nfg-ip 127.0.0.1\nlat " + Lat0 +
                "\nlon " + Lon0 + "\naltitude 3000\nvc 100\n");
            probe = new VasProbe();
            probe.Start(container);
            // Subscriptions are made before the service starts so its first published state is
            // caught; the first test asserts that it is OFFLINE.
            foreach (string n in new[] { "vasstate", "uavposition", "uavangles", "uavacceleration", "uavrateturn", "uavspeed",
                "airspeed", "windestimated", "missiontime", "CurrentWaypoint" })
                container.SubscribeVariable(Ident + n, probe);
            simulator = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --lat=" + Lat0 + " --lon=" + Lon0 +
                " --altitude=3000 --vc=100 --speed-up=20 --generic=socket,out,20,localhost," + telemetry +
                ",udp,telemetry --generic=socket,in,20,localhost," + autopilot + ",udp,autopilot") { UseShellExecute = false });
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try
            {
                vas = new VirtualAutopilotLiteService();
                vas.GetDescription();
                vas.Start(container);
            }
            finally
            {
                // Restored in finally so a failing Start cannot leave later tests in the service's
                // folder.
                Directory.SetCurrentDirectory(previous);
            }
            Assert.IsTrue(Until(() => probe.Values<VasStateType>("vasstate").Count > 0));
            // Waits until CONFIGURE_AND_CHECK is published; only then does the service listen, so
            // telemetry is expected after it.
            State(VasStateType.CONFIGURE_AND_CHECK, VasStateType.CONFIGURE_AND_CHECK);
            Assert.IsTrue(Until(() => probe.Values<Position>("uavposition").Count > 0), "no telemetry");
        }

        [ClassCleanup(ClassCleanupBehavior.EndOfClass)]
        public static void StopService()
        {
            // The service is stopped before the probe. The simulator gets 20 seconds to exit
            // before being killed, and closing the relay makes Receive throw, which ends the relay
            // thread.
            vas.Stop(container);
            probe.Stop(container);
            if (!simulator.WaitForExit(20000)) simulator.Kill();
            relay.Close();
        }

        /// <summary>
        /// Stands between the service and the simulator on the autopilot port, keeping the last line sent.
        /// </summary>
        static void Relay(int simulatorPort)
        {
            // from is overwritten by each Receive; only to, the simulator's port, is used for
            // forwarding.
            IPEndPoint from = null, to = new IPEndPoint(IPAddress.Loopback, simulatorPort);
            try
            {
                while (true)
                {
                    byte[] line = relay.Receive(ref from);
                    // lastLine and lines are updated together, so a reader holding the same lock
                    // never sees a count ahead of its line.
                    lock (relay)
                    {
                        lastLine = System.Text.Encoding.ASCII.GetString(line);
                        lines++;
                    }
                    relay.Send(line, line.Length, to);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// The container hands each variable to the service on a pool thread, so one command is sent at a time:
        /// the next waits for the state it publishes or, for the others, for a few more telemetry frames.
        /// </summary>
        static void Command(string name, object value, VasStateType? published = null)
        {
            // Both marks are taken before sending, so only states or frames arriving afterwards
            // satisfy the wait. Without published, three more position frames give the service
            // time to act on the command.
            int mark = probe.Count, frames = probe.Values<object>("uavposition").Count;
            // newWp goes as an event and ClearVAS as a function call with the probe as caller;
            // everything else is a variable change.
            if (name == "newWp") container.EventFired(Ident + name, value);
            else if (name == "ClearVAS") container.CallFunctionT(Ident + name, probe);
            else container.VariableChange(Ident + name, value);
            Assert.IsTrue(published != null ? Until(() => probe.Values<VasStateType>("vasstate", mark).Contains(published.Value))
                : Until(() => probe.Values<object>("uavposition").Count >= frames + 3), name + " " + value);
        }

        static void State(VasStateType state, VasStateType? published = null)
        {
            Command("ChangeVasState", new VasStates(state), published);
        }

        /// <summary>
        /// MANUAL is always allowed, OFFLINE follows it and CONFIGURE_AND_CHECK starts listening again; returns the
        /// probe's mark after that.
        /// </summary>
        static int Reset()
        {
            State(VasStateType.MANUAL);
            State(VasStateType.OFFLINE, VasStateType.OFFLINE);
            State(VasStateType.CONFIGURE_AND_CHECK, VasStateType.CONFIGURE_AND_CHECK);
            // The returned count is a mark past every state published by this reset.
            return probe.Count;
        }

        static void TakeOff()
        {
            // MANUAL and PARKING publish nothing to wait for, so they pass on telemetry frames;
            // the taxi and take-off states are awaited.
            State(VasStateType.MANUAL);
            State(VasStateType.PARKING);
            State(VasStateType.AUTO_TAXI, VasStateType.AUTO_TAXI);
            State(VasStateType.AUTO_TAKEOFF, VasStateType.AUTO_TAKEOFF);
        }

        static Position Now()
        {
            // Last throws on an empty list; StartService has already waited for at least one
            // position.
            return probe.Values<Position>("uavposition").Last();
        }

        static Waypoint At(int id, Position from, double northKm, double eastKm)
        {
            // Turns kilometres into radians around a published position: 6 km north adds 6/6371 ≈
            // 0.000942 rad. East is divided by cos(latitude), so at about 0.727 rad (cos ≈ 0.747),
            // 6 km east adds about 0.00126 rad. Altitude 3000 and speed 100 are fixed.
            return new Waypoint(new id_wp(id, "leg", "stage"), from.Latitude + northKm * KmToRad,
                from.Longitude + eastKm * KmToRad / Math.Cos(from.Latitude), 3000f, 100f);
        }

        [TestMethod]
        public void StartsOfflineAndFollowsAllowedStateChangesOnly()
        {
            // Holds only while no earlier test has run Reset first, since the recorded list is
            // shared by the class.
            Assert.AreEqual(VasStateType.OFFLINE, probe.Values<VasStateType>("vasstate").First());
            int mark = Reset();
            // From CONFIGURE_AND_CHECK PARKING is refused, so AUTO_TAXI (only from PARKING) is refused too.
            State(VasStateType.PARKING);
            State(VasStateType.AUTO_TAXI);
            TakeOff();
            // The service publishes nothing for refused changes, so exactly the two accepted
            // states follow the mark.
            CollectionAssert.AreEqual(new[] { VasStateType.AUTO_TAXI, VasStateType.AUTO_TAKE_OFF },
                probe.Values<VasStateType>("vasstate", mark));
            Command("clearWps", 1);
            Position p = Now();
            for (int i = 1; i <= 3; i++)
                Command("newWp", At(i, p, 20 * i, 0));
            mark = probe.Count;
            // Navigation, hold and the landing states back to taxi: each is allowed only after the one before.
            State(VasStateType.WAYPOINT_NAVIGATION, VasStateType.WAYPOINT_NAVIGATION);
            State(VasStateType.HOLD);
            State(VasStateType.LAND_PATTERN);
            State(VasStateType.AUTO_LAND);
            State(VasStateType.AUTO_TAXI, VasStateType.AUTO_TAXI);
            // HOLD, LAND_PATTERN and AUTO_LAND are commanded but must publish no vasstate between
            // these two.
            CollectionAssert.AreEqual(new[] { VasStateType.WAYPOINT_NAVIGATION, VasStateType.AUTO_TAXI },
                probe.Values<VasStateType>("vasstate", mark));
        }

        [TestMethod]
        public void PublishesTheSimulatorsTelemetry()
        {
            int mark = Reset();
            // Twenty mission times after the mark prove telemetry keeps coming; the later max >
            // min check proves time advances.
            Assert.IsTrue(Until(() => probe.Values<float>("missiontime", mark).Count >= 20));
            foreach (string n in new[] { "uavposition", "uavangles", "uavacceleration", "uavrateturn", "uavspeed", "airspeed", "windestimated" })
                Assert.IsTrue(probe.Values<object>(n, mark).Count > 0, n);
            List<float> times = probe.Values<float>("missiontime", mark);
            Assert.IsTrue(times.Max() > times.Min());
            Position p = Now();
            // Published positions are in radians; 0.05 rad (about 2.9 degrees) tolerates drift
            // while flying.
            Assert.AreEqual(Lat0 * Math.PI / 180, p.Latitude, 0.05);
            Assert.AreEqual(Lon0 * Math.PI / 180, p.Longitude, 0.05);
            Assert.IsTrue(probe.Values<Speed>("airspeed").Last().Ind_speed > 50);
        }

        [TestMethod]
        public void FliesQueuedWaypointsInTurnWithoutClearedOrDiscardedOnes()
        {
            Reset();
            TakeOff();
            Position p = Now();
            // Four waypoints 11 to 14 are queued and then cleared, so none of them may appear
            // among the named waypoints.
            for (int i = 11; i <= 14; i++)
                Command("newWp", At(i, p, 5, 0));
            Command("ClearVAS", null);
            // A 6 km square north and east of the start, revisiting two corners, as waypoints 21
            // to 26; 25 is then discarded.
            double[][] route = { new[] { 6.0, 0 }, new[] { 6.0, 6 }, new[] { 0.0, 6 }, new[] { 0.0, 0 }, new[] { 6.0, 0 }, new[] { 6.0, 6 } };
            for (int i = 0; i < route.Length; i++)
                Command("newWp", At(21 + i, p, route[i][0], route[i][1]));
            Command("DiscardWP", new id_wp(25, "leg", "stage"));
            int mark = probe.Count;
            State(VasStateType.WAYPOINT_NAVIGATION);
            // CurrentWaypoint names the next waypoint as each one is reached (21 first, so 22 is the first named).
            Assert.IsTrue(Until(() => probe.Values<id_wp>("CurrentWaypoint", mark).Any(w => w.id_ref == 24), 120));
            int frames = probe.Values<object>("uavposition").Count;
            // Two hundred more frames give any later waypoint time to be named before the sequence
            // is checked.
            Assert.IsTrue(Until(() => probe.Values<object>("uavposition").Count > frames + 200));
            // Distinct keeps first-occurrence order, so this checks both that only 22, 23 and 24
            // were named and that they came in that order.
            CollectionAssert.AreEqual(new[] { 22, 23, 24 }, probe.Values<id_wp>("CurrentWaypoint", mark).Select(w => w.id_ref).Distinct().ToArray());
            State(VasStateType.HOLD);
        }

        /// <summary>
        /// Three waypoints fill the simulator's ring, ClearVAS drops them and two new ones come: with fewer than
        /// three nothing is steered, so no cleared waypoint is flown, reached, or hands on to a next one.
        /// </summary>
        [TestMethod]
        public void ClearedWaypointsAreNotFlown()
        {
            Reset();
            TakeOff();
            Position p = Now();
            // All three are 5 km south and 5 km west, away from the two waypoints that replace
            // them.
            for (int i = 31; i <= 33; i++)
                Command("newWp", At(i, p, -5, -5));
            Command("ClearVAS", null);
            Command("newWp", At(34, p, 5, 0));
            Command("newWp", At(35, p, 6, 0));
            int mark = probe.Count;
            State(VasStateType.WAYPOINT_NAVIGATION);
            int frames = probe.Values<object>("uavposition").Count;
            Assert.IsTrue(Until(() => probe.Values<object>("uavposition").Count > frames + 100));
            // With only 34 and 35 queued after the clear, nothing may be named as current during
            // those hundred frames.
            Assert.AreEqual(0, probe.Values<id_wp>("CurrentWaypoint", mark).Count());
            State(VasStateType.HOLD);
            // Clears 34 and 35 so they are not left in the queue.
            Command("ClearVAS", null);
        }

        [TestMethod]
        public void RemovingAWaypointTheSimulatorDoesNotHoldChangesNothing()
        {
            // Passes as long as removing an id never added throws nothing.
            new VirtualAutopilotLite.FlightGear.FlightGear().RemoveWP(new id_wp(99, "leg", "stage"));
        }

        /// <summary>
        /// A ground sets the three holds at once (as 009's send button does), each reaching the service on a pool
        /// thread of its own: the last autopilot line carries all three.
        /// </summary>
        [TestMethod]
        public void HoldsSetAtOnceAllGoOut()
        {
            Reset();
            TakeOff();
            // Each round uses new values, so a line left from an earlier round cannot satisfy the
            // checks.
            for (int round = 1; round <= 50; round++)
            {
                int seen = lines;
                container.VariableChange(Ident + "newUavAltitude", new Altitude(3000f + round));
                container.VariableChange(Ident + "newUavBearing", new Bearing(round / 100f));
                container.VariableChange(Ident + "newUavSpeed", new Speed(0f, 60f + round));
                // Three variable changes should yield at least three new relay lines; the last one
                // must hold all three values.
                Assert.IsTrue(Until(() => lines >= seen + 3, 10));
                string[] f;
                lock (relay) f = lastLine.Split('\t');
                // Round 7 expects altitude 3007 in field 5, speed 67 in field 8, and bearing 0.07
                // rad shown as about 4.011 degrees in field 9.
                Assert.AreEqual(3000 + round, double.Parse(f[5], CultureInfo.InvariantCulture), 1e-3, string.Join(" ", f));
                Assert.AreEqual(60 + round, double.Parse(f[8], CultureInfo.InvariantCulture), 1e-3, string.Join(" ", f));
                Assert.AreEqual(round / 100f * 180 / Math.PI, double.Parse(f[9], CultureInfo.InvariantCulture), 1e-3, string.Join(" ", f));
            }
        }

        [TestMethod]
        public void FliesTheHoldsItIsGivenAndByHandInManual()
        {
            Reset();
            TakeOff();
            Command("newUavBearing", new Bearing((float)(Math.PI / 2)));
            Command("newUavAltitude", new Altitude(3500f));
            Command("newUavSpeed", new Speed(0f, 80f));
            // Bearing π/2 should bring yaw within 0.02 rad of east, with altitude within 10 of
            // 3500 and indicated speed within 1 of 80, all under the default 60 seconds.
            Assert.IsTrue(Until(() => Math.Abs(probe.Values<Angles>("uavangles").Last().Yaw - Math.PI / 2) < 0.02
                && Math.Abs(Now().Altitude - 3500) < 10 && Math.Abs(probe.Values<Speed>("airspeed").Last().Ind_speed - 80) < 1));
            // Deflections are flown only in the manual states: full right aileron banks it 30 degrees.
            State(VasStateType.MANUAL);
            Command("deflectionSurfaceControl", new SetDeflecSurfCont(10000, 0, 0, 5000));
            // π/6 is the expected roll in radians, with a tolerance of 0.01.
            Assert.IsTrue(Until(() => Math.Abs(probe.Values<Angles>("uavangles").Last().Roll - Math.PI / 6) < 0.01));
        }
    }
}
