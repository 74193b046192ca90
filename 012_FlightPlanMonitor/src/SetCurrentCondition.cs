/*
 * Plain holder pairing a leg id with an integer condition.
 */
using System.Windows;

namespace FlightPlanMonitor
{
    public class SetCurrentCondition
    {
        public SetCurrentCondition()
        {
            
        }

        public string legid;
        public int condition;

    }
}
