using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using FlightPlanManagerInterface;
using FlightPlanMonitor;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// The flight-plan manager's answers reaching the monitor's listeners through its service. The
    /// exchange area is made without its constructor, which opens the WPF map window. Mono cannot
    /// load the class at all (its fields are WPF types and Mono has no PresentationFramework), so
    /// there these tests end inconclusive; they run where WPF is installed.
    /// </summary>
    [TestClass]
    public class ExchangeAreaTests
    {
        static readonly List<string> heard = new List<string>();
        static string noWpf;

        [ClassInitialize]
        public static void Setup(TestContext context)
        {
            try { Listen(); }
            catch (TypeLoadException e) { noWpf = e.Message; }
        }

        static void Listen()
        {
            ExchangeArea area = (ExchangeArea)FormatterServices.GetUninitializedObject(typeof(ExchangeArea));
            typeof(ExchangeArea).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, area);
            area.FlightPlanXMLStatus += c => heard.Add("plan " + c);
            area.WPGenerationStatus += c => heard.Add("waypoints " + c);
            area.UpdateStatus += c => heard.Add("update " + c);
            area.SetConditionResults += c => heard.Add("condition " + c);
            area.GoToLegResults += c => heard.Add("goto " + c);
            area.SkipResults += c => heard.Add("skip " + c);
            area.currentLeg += l => heard.Add("leg " + l.legId + "/" + l.stageId);
        }

        /// <summary>As the container hands the monitor's service an event it subscribed to.</summary>
        static void Fire(string id, object value)
        {
            new FlightPlanMonitorService().EventFired(id, value);
        }

        [TestMethod]
        public void EachAckGoesToTheListenerOfItsHundredAndOthersAreDropped()
        {
            if (noWpf != null) Assert.Inconclusive(noWpf);
            heard.Clear();
            foreach (int code in new[] { 100, 201, 305, 499, 500, 601, 99, 700 })
                Fire("ECEPL.FlightPlanManagerACK", code);
            CollectionAssert.AreEqual(new[] { "plan 100", "waypoints 201", "update 305", "condition 499", "goto 500", "skip 601" }, heard);
        }

        [TestMethod]
        public void TheCurrentLegReachesItsListener()
        {
            if (noWpf != null) Assert.Inconclusive(noWpf);
            heard.Clear();
            Fire("ECEPL.CurrentLeg", new LegId("L3", "s2"));
            CollectionAssert.AreEqual(new[] { "leg L3/s2" }, heard);
        }
    }
}
