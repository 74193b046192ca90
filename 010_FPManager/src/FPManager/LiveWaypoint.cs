/*
 * Wraps a generated waypoint with the iteration context it was produced under. It also carries the
 * flags a caller uses to hide it (deleted) or hold it (onHold) without removing it from the plan.
 */
using System;
using System.Reflection;

using FlightPlan;

using log4net;

namespace FPManager
{
    public class LiveWaypoint
    {
        private Waypoint waypoint;
        private Context context;
        private bool fake;
        private Boolean deleted = false;
        private Boolean onHold = false;
        
        public Waypoint Waypoint { get { return waypoint; } }
        public Context Context { get { return context; } }
        public bool IsFake { get { return fake; } }
        public bool Deleted { get { return deleted; } }
        public bool OnHold { get { return onHold; } }
        /// <summary>
        /// Joins the leg id with each context level, separated by colons, in the order the context
        /// enumerates them. Example: leg "L3" with levels 2 and 0 gives "L3:2:0". This keeps
        /// repeated iterations of the same leg distinct.
        /// </summary>
        public string LegInstanceId
        {
            get
            {
                string legInstanceIdRec = waypoint.leg.id; ;
                if (context.Count > 0)
                    foreach (int ctxLevel in context) legInstanceIdRec += ":" + ctxLevel;

                return legInstanceIdRec;
            }
        }

        public LiveWaypoint(Waypoint wp, Context ct)
        {
            waypoint = wp;
            context = ct;
            fake = false;
        }

        public LiveWaypoint(Waypoint wp, Context ct, bool fake)
        {
            waypoint = wp;
            context = ct;
            this.fake = fake;
        }

        /// <summary>
        /// Use this to logically delete wps from leg plan.
        /// </summary>
        public void MarkAsDeleted()
        {
            log.DebugFormat("Marking waypoint {0} from leg {1} as deleted.", waypoint.vas_id, LegInstanceId);
            deleted = true;
        }


        public void PutOnHold()
        {
            log.DebugFormat("Putting waypoint from leg {0} on hold.", Waypoint.leg.id);
            onHold = true;
        }

        /// <summary>
        /// Clears the hold and, when delete is true, also marks the waypoint as deleted. Deletion
        /// is logged before the release.
        /// </summary>
        public void Release(bool delete)
        {
            if (delete) MarkAsDeleted();
            onHold = false;
            log.DebugFormat("Releasing OnHold waypoint for leg {0}.", Waypoint.leg.id);
        }
        
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    }
}
