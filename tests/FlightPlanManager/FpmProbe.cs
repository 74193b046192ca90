using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FlightPlanManagerInterface;
using Marea;

namespace Tests.FPManagerTests
{
    /// <summary>
    /// Plays the monitor's and the VAS's part for the flight plan manager: publishes the telemetry,
    /// the reached waypoint and the monitor's commands, serves ClearVAS and records what the manager
    /// fires.
    /// </summary>
    public class FpmProbe : Probe
    {
        const string P = "ECEPL.";
        public int Clears;

        public FpmProbe() : base("Flight plan manager probe")
        {
            Variables = new[] { P + "uavposition", P + "airspeed", P + "uavangles", P + "CurrentWaypoint" };
            Events = new[] { P + "FlightPlanXML", P + "StartWpGeneration", P + "UpdateXML", P + "GoToLeg", P + "SetCondition", P + "Skip" };
            Functions = new[] { P + "ClearVAS" };
            OnCall = (name, parameters) => { Interlocked.Increment(ref Clears); return null; };
        }

        public override bool Start(IServiceContainer container)
        {
            base.Start(container);
            container.SubscribeEvent(P + "newWp", this);
            container.SubscribeEvent(P + "FlightPlanManagerACK", this);
            container.SubscribeEvent(P + "CurrentLeg", this);
            return true;
        }

        IEnumerable<T> All<T>(string name)
        {
            return Received.Where(r => r.Key == P + name).Select(r => (T)r.Value);
        }

        public List<USAL.Waypoint> Waypoints { get { return All<USAL.Waypoint>("newWp").ToList(); } }
        public List<LegId> Legs { get { return All<LegId>("CurrentLeg").ToList(); } }

        /// <summary>The waypoints of a leg, once each: a resend after ClearVAS repeats them.</summary>
        public List<USAL.Waypoint> Sent(string leg)
        {
            return Waypoints.Where(w => w.id.id_leg == leg).GroupBy(w => w.id.id_ref).Select(g => g.Last()).ToList();
        }

        /// <summary>Fires a command and returns the answer of its hundred (code / 100, as the monitor routes it).</summary>
        public int Command(IServiceContainer container, string name, object value, int hundred)
        {
            int seen = All<int>("FlightPlanManagerACK").Count();
            container.EventFired(P + name, value);
            int code = 0;
            WaitFor(() => (code = All<int>("FlightPlanManagerACK").Skip(seen).FirstOrDefault(a => a / 100 == hundred)) != 0);
            return code;
        }
    }
}
