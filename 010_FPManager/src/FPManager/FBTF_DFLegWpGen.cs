/*
 * Hands its leg to LegWpGen and adds no behavior of its own.
 */
using USAL;
using FlightPlan;
using Utils;

namespace FPManager
{
    class FBTF_DFLegWpGen : LegWpGen
    {

        public FBTF_DFLegWpGen(FlightPlan.Leg l) : base (l)
        {
            
        }
    }

}
