/*
 * Plays a ground station against the VAS through the container. Start subscribes to the VAS state,
 * position and current waypoint, then starts a background thread that sends configuration,
 * waypoints and states in turn. The thread waits on the configured flag, which VariableChanged
 * sets on the first CONFIGURE_CHECK state. VariableChanged logs that state, the first position and
 * every current waypoint to heard.log. Stop clears running, which ends the thread at its next
 * check.
 */
using System;
using System.Globalization;
using System.IO;
using File = System.IO.File;
using System.Linq;
using System.Threading;
using Marea;
using USAL;
using VirtualAutopilotInterface;

namespace Tests
{
    /// <summary>
    /// A ground station Marea.exe loads from startup.xml (Tests.VasGround) beside the VAS: it brings the VAS
    /// to CONFIGURE_AND_CHECK, sends the flight-plan waypoints of ground.txt in its working folder ("lat lon"
    /// degrees a line), then the states up to WAYPOINT_NAVIGATION (or the line "until STATE"), and notes in heard.log its configuration, the
    /// first position and each current waypoint the VAS publishes.
    /// </summary>
    public class VasGround : Probe
    {
        const string Ident = "ECEPL.";
        /// <summary>
        /// Written by the container's callback or Stop and read by the sending thread, hence
        /// volatile.
        /// </summary>
        private volatile bool configured, running;
        /// <summary>
        /// Only touched inside the lock, so just one position line is ever logged.
        /// </summary>
        private bool positioned;

        public VasGround() : base("VasGround")
        {
            Variables = new[] { Ident + "ChangeVasState" };
            Events = new[] { Ident + "newWp" };
        }

        public override bool Start(IServiceContainer container)
        {
            base.Start(container);
            foreach (string n in new[] { "vasstate", "uavposition", "CurrentWaypoint" })
                container.SubscribeVariable(Ident + n, this);
            string[] plan = File.ReadAllLines("ground.txt").Where(l => !l.StartsWith("until ")).ToArray();
            // Lines starting with "until " are left out of the plan; only the first one counts,
            // and without one this is null.
            string until = File.ReadAllLines("ground.txt").Where(l => l.StartsWith("until ")).Select(l => l.Substring(6)).FirstOrDefault();
            running = true;
            new Thread(() =>
            {
                // Resent every 500 ms until VariableChanged sees CONFIGURE_CHECK or Stop clears
                // running.
                while (running && !configured)
                {
                    container.VariableChange(Ident + "ChangeVasState", new VasStates(VasStateType.CONFIGURE_AND_CHECK));
                    Thread.Sleep(500);
                }
                for (int i = 0; i < plan.Length && running; i++)
                {
                    // Degrees to radians: "41.3 2.1" gives 0.7208 and 0.0367; the numbers must be
                    // separated by a single space.
                    double[] ll = plan[i].Split(' ').Select(s => double.Parse(s, CultureInfo.InvariantCulture) * Math.PI / 180).ToArray();
                    container.EventFired(Ident + "newWp", new Waypoint(new id_wp(i + 1, "L1", "S1"), ll[0], ll[1], 3000, 100));
                    Thread.Sleep(300);
                }
                foreach (string s in new[] { "PARKING", "AUTO_TAXI", "AUTO_TAKEOFF", "WAYPOINT_NAVIGATION" })
                    if (running)
                    {
                        container.VariableChange(Ident + "ChangeVasState", new VasStates((VasStateType)Enum.Parse(typeof(VasStateType), s)));
                        Thread.Sleep(300);
                        // The named state is sent before breaking: "until AUTO_TAXI" sends PARKING
                        // and AUTO_TAXI, while an unknown name or no until line sends all four.
                        if (s == until) break;
                    }
            }) { IsBackground = true }.Start();
            return true;
        }

        public override bool Stop(IServiceContainer container)
        {
            running = false;
            return base.Stop(container);
        }

        public override void VariableChanged(string id, object value)
        {
            lock (this)
            {
                string line = null;
                if (value is VasStates && ((VasStates)value).GetVasStateType() == VasStateType.CONFIGURE_CHECK && !configured)
                {
                    configured = true;
                    line = "configured";
                }
                else if (value is Position && !positioned)
                {
                    positioned = true;
                    // Converts radians back to degrees, with four decimals in invariant culture.
                    line = string.Format(CultureInfo.InvariantCulture, "position {0:0.0000} {1:0.0000}",
                        ((Position)value).Latitude * 180 / Math.PI, ((Position)value).Longitude * 180 / Math.PI);
                }
                else if (value is id_wp)
                    line = "current " + ((id_wp)value).id_ref;
                if (line != null) File.AppendAllText("heard.log", line + "\n");
            }
        }
    }
}
