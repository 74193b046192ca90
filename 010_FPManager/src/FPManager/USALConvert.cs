/*
 * Converts live and flight-plan waypoints into USAL waypoints, turning degree coordinates into
 * radians and altitude and speed into floats.
 */
using System;

namespace FPManager
{
    public static class USALConvert
    {
        /// <summary>
        /// Live waypoints get no id; a coordinate of 45 degrees becomes about 0.7854 rad.
        /// </summary>
        public static USAL.Waypoint ToWaypoint(LiveWaypoint lwp)
        {
            return new USAL.Waypoint {
                id=null,
                latitude=lwp.Waypoint.latitude.AsDouble() * Math.PI / 180.0,
                longitude=lwp.Waypoint.longitude.AsDouble() * Math.PI / 180.0,
                altitude=(float)lwp.Waypoint.altitude.Value,
                speed=(float)lwp.Waypoint.speed.Value,
                fly_over=lwp.Waypoint.flyOver
            };
        }

        public static USAL.Waypoint ToWaypoint(FlightPlan.Waypoint wp)
        {
            // Flight-plan waypoints carry an id built from vas_id, the leg's ID and that leg's
            // stage ID, so wp.leg and its stage must be set.
            return new USAL.Waypoint
            {
                id = new USAL.id_wp(wp.vas_id,wp.leg.ID,wp.leg.stage.ID),
                latitude = wp.latitude.AsDouble() * (Math.PI / 180.0),
                longitude = wp.longitude.AsDouble() * (Math.PI / 180.0),
                altitude = (float)wp.altitude.Value,
                speed = (float)wp.speed.Value,
                fly_over= wp.flyOver
            };
        }

        /// <summary>
        /// Keeps the input order with one entry per live waypoint, converting every entry without
        /// filtering.
        /// </summary>
        public static System.Collections.Generic.List<USAL.Waypoint> 
            ToWaypointList(System.Collections.Generic.List<LiveWaypoint> lwpList)
        {
            var wpList = new System.Collections.Generic.List<USAL.Waypoint> ();
            for (int i=0; i < lwpList.Count; ++i)
            {
                wpList.Add(ToWaypoint(lwpList[i]));
            }
            return wpList;
        }
    }
}
