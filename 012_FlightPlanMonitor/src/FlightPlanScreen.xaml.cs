using System.Windows;
using System.Windows.Controls;
using Marea;
using FlightPlan;
using log4net;
using FlightPlanMonitor.Properties;

namespace FlightPlanMonitor
{
    /// <summary>
    /// Interaction logic for FlightPlanScreen.xaml
    /// </summary>
    public partial class FlightPlanScreen : UserControl
    {

    }
}
