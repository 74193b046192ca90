using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Marea;
using USAL;
using VirtualAutopilot;
using VirtualAutopilotInterface;
using File = System.IO.File;

namespace Tests
{
    /// <summary>
    /// The ground side of the AP04 VAS, loaded by Marea.exe from startup.xml after VirtualAutopilotService:
    /// brings the VAS to CONFIGURE_AND_CHECK, sends it the waypoint of waypoint.txt (lat, lon degrees,
    /// altitude) once a UAV position has come, then leads it to WAYPOINT_NAVIGATION, each step once the
    /// VAS has taken the one before (the container hands changes on from several threads). Notes every
    /// vasstate (its number) and uavposition (degrees) it hears in ground.log.
    /// </summary>
    public class Ap04Ground : Probe
    {
        const string Ident = "ECEPL.";
        volatile bool positioned;

        public Ap04Ground() : base("Ap04Ground")
        {
            Variables = new[] { Ident + "ChangeVasState" };
            Events = new[] { Ident + "newWp" };
        }

        public override bool Start(IServiceContainer container)
        {
            base.Start(container);
            container.SubscribeVariable(Ident + "uavposition", this);
            container.SubscribeVariable(Ident + "vasstate", this);
            string[] wp = File.ReadAllText("waypoint.txt").Split(' ');
            new Thread(() =>
            {
                Change(container, VasStateType.CONFIGURE_AND_CHECK);
                WaitFor(() => positioned);
                Func<int, double> rad = i => double.Parse(wp[i], CultureInfo.InvariantCulture) * Math.PI / 180;
                container.EventFired(Ident + "newWp", new Waypoint(new id_wp(1, "L1", "S1"), rad(0), rad(1), float.Parse(wp[2], CultureInfo.InvariantCulture), 100));
                WaitFor(() => GlobalArea_AP04.getInstance().listap.APBusyPos > 0);
                foreach (VasStateType s in new[] { VasStateType.PARKING, VasStateType.AUTO_TAXI, VasStateType.AUTO_TAKEOFF, VasStateType.WAYPOINT_NAVIGATION })
                    Change(container, s);
            }) { IsBackground = true }.Start();
            return true;
        }

        static void Change(IServiceContainer container, VasStateType state)
        {
            container.VariableChange(Ident + "ChangeVasState", new VasStates(state));
            WaitFor(() => GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState.GetVasStateType() == state);
        }

        public override void VariableChanged(string id, object value)
        {
            Position p = value as Position;
            positioned |= p != null;
            VasStates state = value as VasStates;
            string line = state != null ? id + " " + (int)state.GetVasStateType() : p == null ? id + " " + value : string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", id,
                p.Latitude * 180 / Math.PI, p.Longitude * 180 / Math.PI, p.Altitude);
            lock (this) File.AppendAllText("ground.log", line + "\n");
        }
    }
}
