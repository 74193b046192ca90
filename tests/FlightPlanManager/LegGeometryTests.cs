/*
 * Checks the geometry of the waypoints that the generators produce. ClassInitialize runs once: it
 * loads the configuration, parses MultiStagePlan.xml, sets C1 to 0 and generates the active path
 * synchronously. The result goes into static fields that the arc and hold tests then only read.
 * Those two tests measure each waypoint against the arc centre or the hold fix with the WGS-84
 * inverse solution. The other tests build their own inputs: one calls ComputeTurnCenter directly,
 * and one runs a background generator on a small inline plan and drains it from another task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FlightPlan;
using FPManager;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Utils;

namespace Tests.FPManagerTests
{
    /// <summary>
    /// The waypoints the leg generators make for the arc R1 and the hold H1 of MultiStagePlan.xml,
    /// generated with the shipped configuration (fly-by, 25 degrees of bank) at 30 m/s.
    /// </summary>
    [TestClass]
    public class LegGeometryTests
    {
        /// <summary>
        /// Filled by Generate before any test runs; plan is kept so that the tests can look legs up
        /// by id.
        /// </summary>
        static List<LiveWaypoint> path;
        static FlightPlan.FlightPlan plan;

        [ClassInitialize]
        public static void Generate(TestContext context)
        {
            // The configuration is read through a static call, before the generator below is
            // built.
            using (Stream s = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlightPlanManagerConfiguration.xml")))
                FlightPlanManager.FlightPlanManagerService.ReadConfigurationFromFile(s);
            XMLFPParser parser = new XMLFPParser();
            parser.SetContent(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlightPlanManager", "MultiStagePlan.xml")));
            plan = parser.Parse();
            // Condition C1 = 0 takes the intersection into the loop around the hold.
            Updater.UpdateCondition("C1", 0, plan);
            FlightData start = new FlightData();
            start.WP = new FlightPlan.Waypoint(30.0, 100.0, new GPSCoords(41.39, true), new GPSCoords(1.99, false), true, null);
            // GetWaypointsInActivePath is called without Start, so the whole path is returned in
            // one list.
            WpGenerator generator = new WpGenerator();
            generator.SetFlightPlan(plan, start);
            path = generator.GetWaypointsInActivePath();
        }

        // Azimuth (degrees) and distance (m) from a point to a waypoint.
        static void From(double lat, double lon, FlightPlan.Waypoint wp, out double az, out double dist)
        {
            // The back azimuth is not used; az is in degrees and dist in metres.
            double back;
            Geodesy.geo_inverse_wgs_84(0, lat, lon, wp.latitude.AsDouble(), wp.longitude.AsDouble(), out az, out back, out dist);
        }

        [TestMethod]
        public void ArcStaysOnItsRadiusAndTurnsRight()
        {
            RFLeg arc = (RFLeg)plan.FindLeg("R1");
            double clat = arc.clatitude.AsDouble(), clon = arc.clongitude.AsDouble();
            // The arc's points are taken in the order generated, which is the order flown.
            List<FlightPlan.Waypoint> points = path.Where(w => w.Waypoint.leg.id == "R1").Select(w => w.Waypoint).ToList();
            Assert.IsTrue(points.Count > 5, "the arc is cut into steps");

            double az, dist, swept = 0, lastAz;
            // Seeding lastAz with D1's last point makes the first step measure the turn from the
            // arc's entry.
            From(clat, clon, path.Last(w => w.Waypoint.leg.id == "D1").Waypoint, out lastAz, out dist);
            foreach (FlightPlan.Waypoint p in points)
            {
                // With a 1000 m radius the distance check accepts from 999 m up to about 1035.3 m
                // (1000 / 0.9659).
                From(clat, clon, p, out az, out dist);
                // Points sit on the circumscribed polygon: between r and r / cos(15 degrees).
                Assert.IsTrue(dist > arc.radius - 1 && dist < arc.radius / Math.Cos(Math.PI / 12), "distance {0} for radius {1}", dist, arc.radius);
                // Azimuths grow clockwise, so a right turn gives positive steps; a step of 45
                // degrees or more would mean a jump around the wrong side.
                double step = Angles.Normalize(az - lastAz);
                Assert.IsTrue(step < 45, "a right turn sweeps growing azimuths (step {0})", step);
                swept += step;
                lastAz = az;
            }
            // From D1 (south-west of the centre) round to R1's end (north): the short way, clockwise.
            Assert.AreEqual(135, swept, 15);
            From(clat, clon, points.Last(), out az, out dist);
            Assert.AreEqual(arc.radius, dist, 1, "the arc ends on its destination");
        }

        [TestMethod]
        public void HoldFliesARacetrackOnItsTurnSide()
        {
            HFLeg hold = (HFLeg)plan.FindLeg("H1");
            FlightPlan.Waypoint fix = hold.destination;
            // Each lap is one instance of the leg, told apart by LegInstanceId, so waypoints from
            // the two passes are never mixed.
            var laps = path.Where(w => w.Waypoint.leg.id == "H1").GroupBy(w => w.LegInstanceId).ToList();
            Assert.AreEqual(2, laps.Count, "the loop IT1 flies the hold twice");

            foreach (var lap in laps)
            {
                // The bounds start at 0, the fix itself, so the measured length always reaches
                // back to the fix.
                double minAlong = 0, maxAlong = 0, maxCross = 0;
                foreach (LiveWaypoint w in lap)
                {
                    double az, dist;
                    From(fix.latitude.AsDouble(), fix.longitude.AsDouble(), w.Waypoint, out az, out dist);
                    // These are track coordinates along and across the inbound course. For
                    // example, with course 90 and a point 200 m due south of the fix, along =
                    // 200·cos 90° = 0 and cross = 200·sin 90° = 200, which is 200 m right of an
                    // eastbound track.
                    double along = dist * Math.Cos(Angles.DegToRad(az - hold.course));
                    double cross = dist * Math.Sin(Angles.DegToRad(az - hold.course));
                    // A right-hand hold keeps to the right of the inbound track, d2 wide.
                    Assert.IsTrue(cross > -5 && cross < hold.d2 + 5, "cross-track {0} in lap {1}", cross, lap.Key);
                    minAlong = Math.Min(minAlong, along);
                    maxAlong = Math.Max(maxAlong, along);
                    maxCross = Math.Max(maxCross, cross);
                }
                // Tolerances are 10 m across the track and 20 m along it, as the points step
                // around curves.
                Assert.AreEqual(hold.d2, maxCross, 10, "outbound side at d2");
                Assert.AreEqual(hold.length, maxAlong - minAlong, 20, "length d1 + d2 end to end");
                Assert.AreEqual(hold.radius, maxAlong, 10, "the turn after the fix has radius d2 / 2");
                double endAz, endDist;
                From(fix.latitude.AsDouble(), fix.longitude.AsDouble(), lap.Last().Waypoint, out endAz, out endDist);
                Assert.AreEqual(0, endDist, 1, "each lap ends on the fix");
            }
        }

        [TestMethod]
        public void ATurnCentreLiesOnTheSideOfTheTurn()
        {
            // Heading north with the destination 1000 m ahead: the centre of a 1000 m turn lies east
            // for a right turn and west for a left one.
            double lat, lon, back;
            // Projects 1000 m due north (azimuth 0) from 41.0, 2.0 to get the turn's destination.
            Geodesy.geo_direct_wgs_84(0, 41.0, 2.0, 0, 1000, out lat, out lon, out back);
            FlightData origin = new FlightData();
            origin.WP = new FlightPlan.Waypoint(30.0, 100.0, new GPSCoords(41.0, true), new GPSCoords(2.0, false), false, null);
            origin.Course = 0;
            GPSCoords clat, clon;
            // Only the longitude is checked, because a centre east or west of a northbound track
            // shows up there.
            RFLegWpGen.ComputeTurnCenter(origin, new GPSCoords(lat, true), new GPSCoords(lon, false), 1000, Leg.TurnDir.Right, out clat, out clon);
            Assert.IsTrue(clon.AsDouble() > 2.0, "right turn centre at longitude {0}", clon.AsDouble());
            RFLegWpGen.ComputeTurnCenter(origin, new GPSCoords(lat, true), new GPSCoords(lon, false), 1000, Leg.TurnDir.Left, out clat, out clon);
            Assert.IsTrue(clon.AsDouble() < 2.0, "left turn centre at longitude {0}", clon.AsDouble());
        }

        [TestMethod]
        public void AHeldFlyOverPointIsHandedOutAtTheIntersectionAndAtTheEnd()
        {
            // Fly-over points, which the fly-by configuration holds until the next point decides
            // them: L2's before an intersection waiting for C1, and L3's, last of the plan for C1 = 0.
            XMLFPParser parser = new XMLFPParser();
            // L1 is the start, L2 is a fly-over track to X1, and X1 branches on C1 to L3
            // (fly-over) or L4 (fly-by). Both L3 and L4 end the stage.
            parser.SetContent(@"<FlightPlan xmlns:fp='http://tortadex.syretia.es/schema/FlightPlan/1.1' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>
  <Locale><speedUnits>ms</speedUnits><altitudeUnits>m</altitudeUnits><distanceUnits>m</distanceUnits><decimalSeparator>.</decimalSeparator><groupSeparator></groupSeparator></Locale>
  <Fixes/><EmergencyPlans/>
  <MainFP id='fp'><name>fp</name><description>d</description><stages><stage id='s1' type='Taxi'><name>s1</name><legs>
    <leg id='L1' xsi:type='fp:IFLeg'><dest><coordinates>41.40 2.00</coordinates><altitude>300</altitude><speed>30</speed></dest><next>L2</next></leg>
    <leg id='L2' xsi:type='fp:TFLeg'><dest><coordinates>41.42 2.03</coordinates><fly-over>true</fly-over></dest><next>X1</next></leg>
    <leg id='X1' xsi:type='fp:IntersectionLeg'><nextList>L3 L4</nextList><nextCond>C1</nextCond></leg>
    <leg id='L3' xsi:type='fp:TFLeg'><dest><coordinates>41.44 2.05</coordinates><fly-over>true</fly-over></dest></leg>
    <leg id='L4' xsi:type='fp:TFLeg'><dest><coordinates>41.44 1.97</coordinates></dest></leg>
  </legs><initialLegs>L1</initialLegs><finalLegs>L3 L4</finalLegs></stage></stages></MainFP>
</FlightPlan>");
            FlightPlan.FlightPlan fp = parser.Parse();
            FlightData start = new FlightData();
            start.WP = new FlightPlan.Waypoint(30.0, 100.0, new GPSCoords(41.39, true), new GPSCoords(1.99, false), true, null);
            WpGenerator generator = new WpGenerator();
            generator.SetFlightPlan(fp, start);
            // Start runs generation in the background; the finally block stops it even when an
            // assertion fails.
            generator.Start();
            try
            {
                // Taken on another thread, as the manager's consumer takes them: until the queue is
                // empty or its head is held.
                Func<List<LiveWaypoint>> take = () =>
                {
                    List<LiveWaypoint> taken = new List<LiveWaypoint>();
                    LiveWaypoint w;
                    // A null means the queue is empty or its head is held, so the loop takes only
                    // what is ready.
                    while ((w = generator.GetWaypoint()) != null)
                        taken.Add(w);
                    return taken;
                };
                // AwaitingUpdate means the generator has stopped at X1 because C1 is not set.
                Assert.IsTrue(Probe.WaitFor(() => generator.CurrentState == WpGenerator.State.AwaitingUpdate), "waits for C1");
                var first = System.Threading.Tasks.Task.Run(take);
                // If the held point blocked the consumer, the task would not end within 10 seconds
                // and this would fail.
                Assert.IsTrue(first.Wait(10000), "a held point does not keep the consumer while C1 is awaited");
                // L2's fly-over point still comes out while the intersection waits.
                Assert.AreEqual("L2", first.Result.Last().Waypoint.leg.id);

                // Setting C1 to 0 selects L3. Resume is called only after the condition is set, so
                // the generator continues on the chosen branch.
                Updater.UpdateCondition("C1", 0, fp);
                generator.Resume();
                Assert.IsTrue(Probe.WaitFor(() => generator.CurrentState == WpGenerator.State.AwaitingUpdate), "end of plan");
                var rest = System.Threading.Tasks.Task.Run(take);
                Assert.IsTrue(rest.Wait(10000));
                Assert.AreEqual("L3", rest.Result.Last().Waypoint.leg.id);
                // 41.44 is L3's destination latitude, which shows the final held point was
                // released at the end of the plan.
                Assert.AreEqual(41.44, rest.Result.Last().Waypoint.latitude.AsDouble(), 1e-9, "the last point of the plan");
            }
            finally
            {
                generator.Stop();
            }
        }
    }
}
