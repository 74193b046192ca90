using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using FlightPlanManagerInterface;
using Marea;
using USAL;
using VirtualAutopilotInterface;
using File = System.IO.File;

namespace Tests
{
    /// <summary>
    /// The ground side of the whole chain, loaded by Marea.exe from startup.xml after FlightPlanManagerService and
    /// VirtualAutopilotLiteService: brings the VAS to CONFIGURE_AND_CHECK, sends the flight plan of plan.xml (again
    /// while the manager has no telemetry yet, 104), leads the VAS through MANUAL, PARKING, AUTO_TAXI and AUTO_TAKEOFF
    /// to WAYPOINT_NAVIGATION and, once the VAS publishes that state, starts waypoint generation.
    /// Notes in ground.log each newWp (id_ref leg), CurrentWaypoint (id_ref leg), CurrentLeg (leg stage), ACK and vasstate.
    /// </summary>
    public class ChainGround : Probe
    {
        const string Ident = "ECEPL.";
        readonly VasStateType[] steps;
        volatile int positions;
        volatile int ack, state = -1;

        public ChainGround() : this("ChainGround", VasStateType.MANUAL, VasStateType.PARKING, VasStateType.AUTO_TAXI, VasStateType.AUTO_TAKEOFF) { }

        protected ChainGround(string name, params VasStateType[] steps) : base(name)
        {
            this.steps = steps;
            Variables = new[] { Ident + "ChangeVasState" };
            Events = new[] { Ident + "FlightPlanXML", Ident + "StartWpGeneration" };
        }

        public override bool Start(IServiceContainer container)
        {
            base.Start(container);
            foreach (string v in new[] { "uavposition", "vasstate", "CurrentWaypoint" }) container.SubscribeVariable(Ident + v, this);
            foreach (string e in new[] { "newWp", "CurrentLeg", "FlightPlanManagerACK" }) container.SubscribeEvent(Ident + e, this);
            string plan = File.ReadAllText("plan.xml");
            new Thread(() =>
            {
                Change(container, VasStateType.CONFIGURE_AND_CHECK);
                WaitFor(() => positions > 0);
                do Command(container, "FlightPlanXML", plan); while (ack == 104);
                foreach (VasStateType s in steps.Concat(new[] { VasStateType.WAYPOINT_NAVIGATION }))
                    Change(container, s);
                Command(container, "StartWpGeneration", null);
            }) { IsBackground = true }.Start();
            return true;
        }

        void Command(IServiceContainer container, string name, object value)
        {
            ack = 0;
            container.EventFired(Ident + name, value);
            WaitFor(() => ack != 0);
        }

        void Change(IServiceContainer container, VasStateType s)
        {
            int frames = positions;
            container.VariableChange(Ident + "ChangeVasState", new VasStates(s));
            // The VAS takes the values in turn and does not publish every state: a few more telemetry frames then, but
            // WAYPOINT_NAVIGATION is awaited.
            WaitFor(() => state == (int)s || s != VasStateType.WAYPOINT_NAVIGATION && positions > frames + 3);
        }

        void Note(string line)
        {
            lock (this) File.AppendAllText("ground.log", line + "\n");
        }

        public override void VariableChanged(string id, object value)
        {
            string name = id.Substring(Ident.Length);
            if (value is Position) positions++;
            else if (value is VasStates) Note(name + " " + (state = (int)((VasStates)value).GetVasStateType()));
            else if (value is id_wp) Note(name + " " + ((id_wp)value).id_ref + " " + ((id_wp)value).id_leg);
        }

        public override void EventFired(string id, object value)
        {
            string name = id.Substring(Ident.Length);
            if (value is Waypoint) Note(name + " " + ((Waypoint)value).id.id_ref + " " + ((Waypoint)value).id.id_leg);
            else if (value is LegId) Note(name + " " + ((LegId)value).legId + " " + ((LegId)value).stageId);
            else if (value is int) Note(name + " " + (ack = (int)value));
        }
    }

    /// <summary>
    /// The same ground for the virtual autopilot (020), whose states manager goes from CONFIGURE_AND_CHECK to PARKING.
    /// </summary>
    public class VasChainGround : ChainGround
    {
        public VasChainGround() : base("VasChainGround", VasStateType.PARKING, VasStateType.AUTO_TAXI, VasStateType.AUTO_TAKEOFF) { }
    }
}
