/*
 * Expands a scan-point leg into two loops around its destination, one ahead of it and one behind
 * it along leg.course. It does this by building TF and RF sub-legs and running each through the
 * generator that LegFactory picks for it. context and origin are passed by ref through every
 * sub-generator in turn. The RF generator moves origin to each point it emits, so each sub-leg
 * starts where the last one ended, and the order of the calls fixes the path. The result joins the
 * sub-legs' waypoints in that order.
 */
using System.Collections.Generic;

namespace FPManager
{
    public class ScanPointWpGen : LegWpGen
    {
        public ScanPointWpGen(FlightPlan.Leg l) : base(l)
        {
        }

        public override List<FlightPlan.Waypoint> ComputeWaypoints(ref Context context, ref FlightData origin)
        {
            FlightPlan.ScanPoint leg = this.Leg as FlightPlan.ScanPoint;

            List<FlightPlan.Waypoint> wps = new List<FlightPlan.Waypoint>();

            log.DebugFormat("Computing waypoints for ScanPoint. Leg is {0}:{1}", leg.id, context == null ? "null" : context.ToString());
            log.DebugFormat("Destination is {0}", leg.destination == null ? "null" : "not null");
            
            // wpt1 is the destination moved d1/2 along course; its coordinates become the first
            // loop's turn centre.
            FlightPlan.Waypoint wpt1 = new FlightPlan.Waypoint(leg.destination);
            wpt1.Move(leg.course, leg.d1 / 2.0);
            FlightPlan.Waypoint wpt1_approxstart = new FlightPlan.Waypoint(wpt1);
            // The entry point sits one radius to the left of wpt1 (course - 90), the side from
            // which the right-hand turn starts.
            wpt1_approxstart.Move(leg.course - 90.0, leg.radius);
            wpt1_approxstart.flyOver = false;

            FlightPlan.TFLeg tflw2 = new FlightPlan.TFLeg(leg.stage, leg.id, wpt1_approxstart, null, null, leg.emergency);
            wps.AddRange(LegFactory.GetGeneratorLeg(tflw2).ComputeWaypoints(ref context, ref origin));
            FlightPlan.Waypoint wpt2 = new FlightPlan.Waypoint(wpt1);
            wpt2.Move(leg.course + 90.0, leg.radius);
            FlightPlan.GPSCoords lat1 = wpt1.latitude;
            FlightPlan.GPSCoords lon1 = wpt1.longitude;
            log.DebugFormat("ScanPoint turn center 1: {0} {1}", lat1.AsDouble(), lon1.AsDouble());

            // Right turn around wpt1 from the left-hand point to wpt2, which lies one radius to
            // its right, so the arc spans both sides of the centre.
            FlightPlan.RFLeg rflw2 = new FlightPlan.RFLeg(leg.stage, leg.id, new FlightPlan.Waypoint(wpt2), null, null, leg.emergency,
                lat1, lon1, FlightPlan.Leg.TurnDir.Right);
            wps.AddRange(LegFactory.GetGeneratorLeg(rflw2).ComputeWaypoints(ref context, ref origin));

            // Each loop ends with a TF leg back to the destination, so the scan point is reached
            // once per loop.
            tflw2 = new FlightPlan.TFLeg(leg.stage, leg.id, new FlightPlan.Waypoint(leg.destination), null, null, leg.emergency);
            wps.AddRange(LegFactory.GetGeneratorLeg(tflw2).ComputeWaypoints(ref context, ref origin));

            // second half

            FlightPlan.Waypoint wpt3 = new FlightPlan.Waypoint(leg.destination);
            // The second loop mirrors the first: its centre wpt3 lies d1/2 behind the destination
            // (course + 180).
            wpt3.Move(leg.course + 180.0, leg.d1 / 2.0);
            FlightPlan.Waypoint wpt4 = new FlightPlan.Waypoint(wpt3);
            // course + 270 equals course - 90 modulo 360 (course 30 gives 300 either way), so this
            // entry also sits left of its centre.
            wpt4.Move(leg.course + 270.0, leg.radius);
            wpt4.flyOver = false;

            tflw2 = new FlightPlan.TFLeg(leg.stage, leg.id, wpt4, null, null, leg.emergency);
            wps.AddRange(LegFactory.GetGeneratorLeg(tflw2).ComputeWaypoints(ref context, ref origin));
            FlightPlan.Waypoint wpt5 = new FlightPlan.Waypoint(wpt3);
            wpt5.Move(leg.course + 90.0, leg.radius);
            FlightPlan.GPSCoords lat2 = wpt3.latitude;
            FlightPlan.GPSCoords lon2 = wpt3.longitude;
            log.DebugFormat("ScanPoint turn center 2: {0} {1}", lat2.AsDouble(), lon2.AsDouble());

            // This loop turns left, opposite to the first loop's right turn.
            FlightPlan.RFLeg rflw3 = new FlightPlan.RFLeg(leg.stage, leg.id, new FlightPlan.Waypoint(wpt5), null, null, leg.emergency,
                lat2, lon2, FlightPlan.Leg.TurnDir.Left);
            wps.AddRange(LegFactory.GetGeneratorLeg(rflw3).ComputeWaypoints(ref context, ref origin));

            tflw2 = new FlightPlan.TFLeg(leg.stage, leg.id, new FlightPlan.Waypoint(leg.destination), null, null, leg.emergency);
            wps.AddRange(LegFactory.GetGeneratorLeg(tflw2).ComputeWaypoints(ref context, ref origin));

            return wps;
        }
    }
}
