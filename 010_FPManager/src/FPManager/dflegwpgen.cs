/*
 * Wraps a leg in LegWpGen and overrides nothing, so the base behaviour applies.
 */
namespace FPManager
{
    public class DFLegWpGen : LegWpGen
    {
        public DFLegWpGen(FlightPlan.Leg l)
            : base(l)
        {
        }
    }
}
