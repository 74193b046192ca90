/*
 * Generates nothing for an intersection leg and only chooses which leg follows. It asks the parent
 * first, then the stage's final-leg handling, then a condition that can select among several next
 * legs.
 */
using System.Collections.Generic;
using FlightPlan;
using Utils;

namespace FPManager
{
    public class IntersectionLegWpGen : LegWpGen
    {

        public IntersectionLegWpGen(Leg l) : base(l) { }

        public override List<Waypoint> ComputeWaypoints(ref Context context, ref FlightData fd)
        {
            List<Waypoint> lwp = new List<Waypoint>();
            return lwp;
        }

        public override Leg GetNext(ref Context context, bool ignore_parent)
        {
            IntersectionLeg il = Leg as IntersectionLeg;

            Leg l = null;
            if (Leg.parent != null && !ignore_parent)
            {
                l = LegFactory.GetGeneratorLeg(Leg.parent).GetNextToChild(Leg, ref context);
                if (l != null) return l;
            }
            if (Leg.stage.GetIndexOfFinal(Leg) >= 0)
                return Leg.stage.GetNextToFinal(Leg);

            // With no condition, next is used, and the result stays null if next is unset.
            if (il.nextCond == null)
            {
                if (il.next != null) l = il.next;
            }
            else
            {
                // Until the condition has a result, the default next leg is taken. After that, the
                // result is used directly as an index into nextList, so it must lie within that
                // list's range.
                if (!il.nextCond.HasResult()) l = il.next;
                else l = il.nextList[il.nextCond.GetResult()];
            }
            return l;
        }
    }
}
