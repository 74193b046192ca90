/*
 * Sends flight-plan manager output to the container. The ACK, new waypoints and current leg go out
 * as events named with the ECEPL. prefix, and ClearVAS goes out as a function call carrying the
 * service. container, and fpma_service for ClearVAS, must be set first.
 */
using FlightPlanManagerInterface;
using Marea;
using USAL;
using System.Reflection;
using log4net;


namespace FlightPlanManager
{
    class FlightPlanManagerOutgoing
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public IServiceContainer container;
        public FlightPlanManagerService fpma_service;

        public void FlightPlanManagerACK(int code)
        {
            log.InfoFormat("Issuing Flight Plan Manager ACK ({0}).", code);
            container.EventFired("ECEPL." + "FlightPlanManagerACK", code);
        }

        public void NewWaypoint(FlightPlan.Waypoint wp, string leg_id)
        {
            // The waypoint is converted to the USAL form before the event fires; leg_id appears
            // only in the log.
            USAL.Waypoint usal_wp = FPManager.USALConvert.ToWaypoint(wp);
            log.DebugFormat("New waypoint ({0}) lat: {1} lon {2} alt {3} spd {4}", leg_id, wp.latitude.AsDouble(), wp.longitude.AsDouble(), wp.altitude, wp.speed);

            container.EventFired("ECEPL." + "newWp", usal_wp);
        }

        public void ClearVAS()
        {
            log.InfoFormat("ClearVAS invocation.");
            container.CallFunction("ECEPL." + "ClearVAS", fpma_service);

        }

        public void CurrentLeg(LegId legId)
        {
            log.InfoFormat("Flying leg {0} from stage {1}.", legId.legId, legId.stageId);
            container.EventFired("ECEPL." + "CurrentLeg", legId);
        
        }
    }
}
