using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FlightPlanManager;
using FlightPlanManagerInterface;
using Marea;
using File = System.IO.File;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests.FPManagerTests
{
    /// <summary>
    /// FlightPlanManagerService started in the container as ServicesManager starts it, driven by a
    /// probe that publishes the telemetry and the monitor's commands and records the answers.
    /// </summary>
    [TestClass]
    public class FlightPlanManagerServiceTests
    {
        static readonly string Plan = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlightPlanManager", "MultiStagePlan.xml"));
        static readonly string Update = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlightPlanManager", "UpdateL5.xml"));

        IServiceContainer container;
        FpmProbe probe;
        FlightPlanManagerService service;

        [TestInitialize]
        public void StartService()
        {
            container = TestContainer.Get();
            // The service reads its settings from the working folder, as it does beside Marea.exe.
            if (!File.Exists("FlightPlanManagerConfiguration.xml"))
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlightPlanManagerConfiguration.xml"), "FlightPlanManagerConfiguration.xml");
            // The manager first, as startup.xml lists it before the VAS: ClearVAS must still reach the VAS.
            service = new FlightPlanManagerService();
            Assert.IsTrue(service.Start(container));
            probe = new FpmProbe();
            probe.Start(container);
        }

        [TestCleanup]
        public void StopService()
        {
            service.Stop(container);
            probe.Stop(container);
        }

        void Telemetry()
        {
            // Radians, as the VAS publishes them: just south-west of the plan's first fix.
            container.VariableChange("ECEPL.uavposition", new USAL.Position(41.39 * Math.PI / 180, 1.99 * Math.PI / 180, 100, 100));
            container.VariableChange("ECEPL.airspeed", new USAL.Speed(30, 30));
            container.VariableChange("ECEPL.uavangles", new USAL.Angles(0, 0, 0));
        }

        // Sends the plan, again while the telemetry is still on its way (104), and starts generation.
        void LoadAndStart()
        {
            Telemetry();
            int code;
            do code = probe.Command(container, "FlightPlanXML", Plan, 1); while (code == 104);
            Assert.AreEqual(100, code);
            Assert.AreEqual(200, probe.Command(container, "StartWpGeneration", null, 2));
            Assert.IsTrue(Probe.WaitFor(() => probe.Waypoints.Count >= 20), "the first window of waypoints");
        }

        void Reach(string leg, int nth)
        {
            USAL.Waypoint wp = probe.Sent(leg).OrderBy(w => w.id.id_ref).ElementAt(nth);
            container.VariableChange("ECEPL.CurrentWaypoint", wp.id);
        }

        // Calls GetAllWaypoints until its list satisfies the condition.
        bool WaitForAll(Func<USAL.Waypoint[], bool> condition)
        {
            return Probe.WaitFor(() => condition((USAL.Waypoint[])container.CallFunctionT("ECEPL.GetAllWaypoints", probe)));
        }

        static double Deg(double radians) { return radians * 180 / Math.PI; }

        [TestMethod]
        public void PlanAndStartSendWaypointsForEachLeg()
        {
            LoadAndStart();
            List<USAL.Waypoint> window = probe.Waypoints;
            // Twenty ahead of the VAS, numbered in order, from the first stage to the arc.
            CollectionAssert.AreEquivalent(Enumerable.Range(1, 20).ToList(), window.Select(w => w.id.id_ref).ToList());
            USAL.Waypoint first = window.Single(w => w.id.id_ref == 1);
            Assert.AreEqual("L1", first.id.id_leg);
            Assert.AreEqual("dep", first.id.id_stage);
            Assert.AreEqual(41.40, Deg(first.latitude), 1e-6);
            Assert.AreEqual(2.00, Deg(first.longitude), 1e-6);
            Assert.AreEqual(2, window.Count(w => w.id.id_leg == "L2"));
            Assert.AreEqual(1, window.Count(w => w.id.id_leg == "D1" && w.id.id_stage == "route"));
            Assert.AreEqual(16, window.Count(w => w.id.id_leg == "R1"));
            // Once generating, a new plan or a second start is refused.
            Assert.AreEqual(103, probe.Command(container, "FlightPlanXML", Plan, 1));
            Assert.AreEqual(203, probe.Command(container, "StartWpGeneration", null, 2));
        }

        [TestMethod]
        public void ReachedWaypointsAdvanceGenerationAndReportTheLeg()
        {
            LoadAndStart();
            // L1 flown: one more waypoint goes out. The leg last reported is kept across services,
            // so the change checked is the one from L2 to R1.
            Reach("L2", 0);
            Assert.IsTrue(Probe.WaitFor(() => probe.Waypoints.Count == 21));
            Reach("R1", 5);
            Assert.IsTrue(Probe.WaitFor(() => probe.Legs.Any(l => l.legId == "R1" && l.stageId == "route")));
            // The window refills with the rest of the arc; the intersection then waits for C1.
            Assert.IsTrue(Probe.WaitFor(() => probe.Waypoints.Count == 28));
            Assert.AreEqual(24, probe.Sent("R1").Count);
        }

        [TestMethod]
        public void SetConditionAndUpdateChangeTheLegsAhead()
        {
            LoadAndStart();
            Assert.AreEqual(400, probe.Command(container, "SetCondition", new SetCondition("C1", 1), 4));
            // C1 = 1 takes the scan, not the hold, up to the last stage.
            Assert.IsTrue(WaitForAll(all => all.Any(w => w.id.id_leg == "L6")));
            Assert.AreEqual(300, probe.Command(container, "UpdateXML", Update, 3));
            Assert.AreEqual(302, probe.Command(container, "UpdateXML", Update.Replace("\"L5\"", "\"L9\""), 3));
            Assert.IsTrue(Probe.WaitFor(() => probe.Clears > 0), "the VAS queue is cleared before the resend");
            Reach("R1", 15);
            Assert.IsTrue(Probe.WaitFor(() => probe.Sent("L5").Any(w => Math.Abs(Deg(w.latitude) - 41.43) < 1e-6)),
                          "L5 flies to its new destination");
            Assert.AreEqual(9, probe.Sent("BS1").Count);
            Assert.AreEqual(0, probe.Sent("H1").Count);
            USAL.Waypoint l5 = probe.Sent("L5").OrderBy(w => w.id.id_ref).Last();
            Assert.AreEqual(2.06, Deg(l5.longitude), 1e-6);
            Assert.AreEqual(450, l5.altitude, 1e-3);
        }

        [TestMethod]
        public void SkipAndGoToLegJumpLegs()
        {
            LoadAndStart();
            Reach("L2", 0);
            Assert.IsTrue(Probe.WaitFor(() => probe.Waypoints.Count == 21), "flying L2");
            Assert.AreEqual(600, probe.Command(container, "Skip", null, 6));
            // The sent waypoints are dropped and D1 is sent again, after a direct-to.
            Assert.IsTrue(Probe.WaitFor(() => probe.Sent("D1").Any(w => w.id.id_ref > 20)), "skipping L2 flies D1");
            Assert.IsTrue(probe.Clears > 0);

            Assert.AreEqual(503, probe.Command(container, "GoToLeg", new LegId("NOPE", "route"), 5));
            // L6 lies beyond the undecided intersection: not in the path generated so far.
            Assert.AreEqual(502, probe.Command(container, "GoToLeg", new LegId("L6", "arr"), 5));
            Assert.AreEqual(500, probe.Command(container, "GoToLeg", new LegId("R1", "route"), 5));
            // A direct-to leg joins R1, which is generated again under new numbers.
            Assert.IsTrue(Probe.WaitFor(() => probe.Sent("DFGotoLeg").Count > 0));
            Assert.IsTrue(Probe.WaitFor(() => probe.Sent("R1").Any(w => w.id.id_ref > 20)));
        }

        [TestMethod]
        public void SkipInAHoldJoinsItsNextLap()
        {
            LoadAndStart();
            Assert.AreEqual(400, probe.Command(container, "SetCondition", new SetCondition("C1", 0), 4));
            Reach("R1", 15);
            Assert.IsTrue(Probe.WaitFor(() => probe.Sent("H1").Count > 0), "the hold is sent");
            Reach("H1", 0);
            Assert.IsTrue(Probe.WaitFor(() => probe.Legs.Any(l => l.legId == "H1")), "flying the hold");
            // The leg in flight heads the sent waypoints: the direct-to starts from its own. Until
            // the next lap is generated there is no leg to skip to (601).
            int code = 0;
            Assert.IsTrue(Probe.WaitFor(() => (code = probe.Command(container, "Skip", null, 6)) != 601));
            Assert.AreEqual(600, code);
            Assert.IsTrue(Probe.WaitFor(() => probe.Sent("DFGotoLeg").Count > 0));
        }

        [TestMethod]
        public void GetAllWaypointsReturnsTheGeneratedList()
        {
            LoadAndStart();
            // Generation waits at the intersection: the whole path up to it is known.
            USAL.Waypoint[] all = null;
            Assert.IsTrue(WaitForAll(a => (all = a).Length == 28));
            Assert.AreEqual(24, all.Count(w => w.id.id_leg == "R1"));
            Assert.AreEqual("L1", all[0].id.id_leg);
            Assert.AreEqual(20, all.Count(w => w.id.id_ref > 0), "the sent ones carry their VAS numbers");
        }

        [TestMethod]
        public void CommandsOutOfTurnAnswerTheirFailureCodes()
        {
            // Before any telemetry: each command's own hundred, so the monitor routes it.
            Assert.AreEqual(104, probe.Command(container, "FlightPlanXML", Plan, 1));
            Assert.AreEqual(501, probe.Command(container, "GoToLeg", new LegId("R1", "route"), 5));
            Assert.AreEqual(601, probe.Command(container, "Skip", null, 6));
            // No plan yet.
            Telemetry();
            int code;
            do code = probe.Command(container, "GoToLeg", new LegId("R1", "route"), 5); while (code == 501);
            Assert.AreEqual(503, code);
            Assert.AreEqual(202, probe.Command(container, "StartWpGeneration", null, 2));
            Assert.AreEqual(303, probe.Command(container, "UpdateXML", Update, 3));
            Assert.AreEqual(404, probe.Command(container, "SetCondition", new SetCondition("C1", 0), 4));
            // Bad plans.
            Assert.AreEqual(101, probe.Command(container, "FlightPlanXML", "<FlightPlan", 1));
            Assert.AreEqual(102, probe.Command(container, "FlightPlanXML", Plan.Replace("fp:BasicScanLeg", "fp:ScanLeg"), 1));
            // A plan set, generation not started: changes apply at once, jumps are refused.
            Assert.AreEqual(100, probe.Command(container, "FlightPlanXML", Plan, 1));
            Assert.AreEqual(300, probe.Command(container, "UpdateXML", Update, 3));
            Assert.AreEqual(400, probe.Command(container, "SetCondition", new SetCondition("C1", 0), 4));
            Assert.AreEqual(402, probe.Command(container, "SetCondition", new SetCondition("C9", 0), 4));
            Assert.AreEqual(502, probe.Command(container, "GoToLeg", new LegId("R1", "route"), 5));
            Assert.AreEqual(601, probe.Command(container, "Skip", null, 6));
        }
    }

    /// <summary>
    /// FlightPlanManagerService in Marea.exe, the probe in this process's container on the same broadcast port.
    /// </summary>
    [TestClass]
    public class FlightPlanManagerAcrossContainersTests
    {
        [TestMethod]
        public void GetAllWaypointsAnswersAnotherContainer()
        {
            ServiceContainer container = TestContainer.Get();
            string folder = ContainerTests.NewFolder("<startup><service name=\"FlightPlanManagerService\" start=\"true\"/></startup>");
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(bin, "FlightPlanManagerConfiguration.xml"), Path.Combine(folder, "FlightPlanManagerConfiguration.xml"));
            Process marea = ContainerTests.StartMarea(folder, Transport.broadcastPort);
            FpmProbe probe = new FpmProbe();
            probe.Start(container);
            try
            {
                Assert.IsTrue(Probe.WaitFor(() => container.GetVariableConsumers("ECEPL.uavangles").Any()
                    && container.GetEventConsumers("ECEPL.FlightPlanXML").Any()), "the manager subscribes");
                container.VariableChange("ECEPL.uavposition", new USAL.Position(41.39 * Math.PI / 180, 1.99 * Math.PI / 180, 100, 100));
                container.VariableChange("ECEPL.airspeed", new USAL.Speed(30, 30));
                container.VariableChange("ECEPL.uavangles", new USAL.Angles(0, 0, 0));
                string plan = File.ReadAllText(Path.Combine(bin, "FlightPlanManager", "MultiStagePlan.xml"));
                // Again while the telemetry is still on its way (104).
                int code = 0;
                Assert.IsTrue(Probe.WaitFor(() => (code = probe.Command(container, "FlightPlanXML", plan, 1)) != 104));
                Assert.AreEqual(100, code);
                Assert.AreEqual(200, probe.Command(container, "StartWpGeneration", null, 2));
                USAL.Waypoint[] all = null;
                Assert.IsTrue(Probe.WaitFor(() => (all = container.CallFunctionT("ECEPL.GetAllWaypoints", probe) as USAL.Waypoint[]) != null
                    && all.Length == 28), "waypoints: " + (all == null ? "none" : all.Length.ToString()));
                Assert.AreEqual("L1", all[0].id.id_leg);
                Assert.AreEqual(41.40, all[0].latitude * 180 / Math.PI, 1e-6);
            }
            finally
            {
                probe.Stop(container);
                ContainerTests.Finish(marea, "q\n");
            }
        }
    }
}
