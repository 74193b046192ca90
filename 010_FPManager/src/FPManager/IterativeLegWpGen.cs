using System.Collections.Generic;
using log4net;


using FlightPlan;
using Utils;

namespace FPManager
{
    /// <summary>
    /// Loop leg: the top of the context stack is the iteration count for this loop, pushed on entry
    /// and popped on exit.
    /// </summary>
    public class IterativeLegWpGen : LegWpGen
    {
        public IterativeLegWpGen(Leg l)
            : base(l)
        {
        }

        public override Leg GetNextToChild(Leg child, ref Context context)
        {
            IterativeLeg il = Leg as IterativeLeg;
            // Only the loop's last child returns control here; others keep their normal successor.
            if (child != il.last) return null;

            // Cloned so other holders of the old context keep the previous iteration count.
            context = context.Clone() as Context;
            context.Push(context.Pop() + 1);

            return Leg;
        }

        private bool HasPendingIterations(Context context)
        {
            IterativeLeg il = Leg as IterativeLeg;

            int ctx_value;
            // The context's stack must be at least as big as the last value in its depth
            if (context.Count == (Leg.Depth))
            {
                // Use explanation in LiveWaypointManager.ComputeContext.
                ctx_value = 0;
            }
            else
                ctx_value = context.Peek();

            // Context evaluations take precedence over bounds
            bool cond = true;
            if (il.cond != null && il.cond.HasResult())
            {
                cond = (il.cond.GetResult() != 0 ? true : false);
                log.DebugFormat("Result from evaluating condition: repeat {0}", cond);
            }

            // A condition with a result can end the loop early but never extend it past
            // upperBound.
            if (cond && ctx_value < il.upperBound)
                return true;

            return false;

        }

        public override List<Waypoint> ComputeWaypoints(ref Context context, ref FlightData fd)
        {
            IterativeLeg il = Leg as IterativeLeg;
            
            // The context's stack must be at least as big as the last value in its depth
            if (HasPendingIterations(context))
            {
                context = context.Clone() as Context; // make a copy, we don't want to modify the original context information
                if (context.Count == Leg.Depth)
                {
                    int ctx_value = 0;
                    context.Push(ctx_value);
                }
            }

            return new List<Waypoint>();
        }

        public override Leg GetNext(ref Context context, bool ignore_parent)
        {
            IterativeLeg il = Leg as IterativeLeg;
	    if (HasPendingIterations(context))
            {
                // Count 0 starts the body; later counts resume after the last child, skipping the
                // parent so the loop isn't re-entered.
                if (context.Peek() == 0) // first time we get here
                    return il.first;
                else
                    return LegFactory.GetGeneratorLeg(il.last).GetNext(ref context, true);
            }
            else
            {
                // Pops this loop's counter before moving on, so the next leg sees the enclosing
                // context.
                if (context.Count > Leg.Depth)
                {
                    context = context.Clone() as Context;
                    context.Pop();
                }
                return base.GetNext(ref context, false);
            }
        }
    }
}
