// Stand-in for the IcarusControls WPF controls the monitors place in their windows: the flight-plan
// profile graph. Nothing is drawn.
using System.Windows.Controls;

namespace IcarusControls.WPF
{
    public class UcGraphControl : UserControl
    {
        public FlightPlan.FlightPlan FlightPlan { get; private set; }

        public void PrintGraph(FlightPlan.FlightPlan fp)
        {
            FlightPlan = fp;
        }
    }
}
