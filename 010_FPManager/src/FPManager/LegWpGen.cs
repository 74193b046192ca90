/*
 * Base generator holding one leg. By default it emits a single waypoint at the leg's destination
 * and advances the shared flight data as a direct leg. Subclasses override ComputeWaypoints, and
 * composite legs override GetNextToChild to steer the traversal.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


using FlightPlan;
using Utils;
using FPManager;

using log4net;

namespace FPManager
{
    public class LegWpGen
    {
        private Leg leg;

        public Leg Leg { get { return leg; } }
        protected WpGenerationLegFactory LegFactory = WpGenerationLegFactory.Instance;

        public LegWpGen(Leg l)
        {
            leg = l;
        }
        /// <summary>
        /// Only generators of legs that contain children override this. The base version throws,
        /// because a leaf leg is never anyone's parent.
        /// </summary>
        public virtual Leg GetNextToChild(Leg child, ref Context context)
        {
            throw new Exception("Shouldn't be calling GetNext on a leaf leg.");
        }

        /// <summary>
        /// Order of precedence: the parent may claim the next leg unless ignore_parent is set.
        /// Otherwise a leg that the stage lists as final defers to the stage, and any other leg
        /// falls back to its own next link.
        /// </summary>
        public virtual Leg GetNext(ref Context context, bool ignore_parent)
        {
            String formatter = String.Format("leg {0}: ", Leg.ID);
            Leg l = null;

            if (leg.parent != null && !ignore_parent)
            {
                log.Debug(formatter + "asking next to parent");
                l = LegFactory.GetGeneratorLeg(leg.parent).GetNextToChild(leg, ref context);
                if (l != null) return l;
            }

            if (leg.stage.GetIndexOfFinal(leg) >= 0)
                l = leg.stage.GetNextToFinal(Leg);
            else
                l = leg.next;

            return l;
        }

        protected static readonly ILog log = LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public virtual List<Waypoint> ComputeWaypoints(ref Context context, ref FlightData fd)
        {
            List<Waypoint> wps = new List<Waypoint>();

            Waypoint wp = new Waypoint(leg.destination);
            // Fills in altitude and speed that the leg does not target from the current flight
            // data, so the waypoint inherits the aircraft's present values.
            if (!wp.hasTargetAlt) wp.altitude = fd.WP.altitude;
            if (!wp.hasTargetSpeed) wp.speed = fd.WP.speed;

            wps.Add(wp);
            fd.Uptade(wp, FlightData.LegType.Direct);
            log.DebugFormat("Number of generated waypoints for leg {0} is {1}.", leg.id, wps.Count);
            return wps;
        }
    }
}
