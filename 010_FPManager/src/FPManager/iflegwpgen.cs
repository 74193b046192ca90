/*
 * Hands its leg to LegWpGen unchanged; this class adds no overrides.
 */
namespace FPManager
{
    public class IFLegWpGen : LegWpGen
    {
        public IFLegWpGen(FlightPlan.Leg l)
            : base(l)
        {
        }
    }
}
