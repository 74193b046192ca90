using System.Windows;
using System.Windows.Controls;
using Marea.Eventing.Messages;
using Marea.Eventing.Publishing;
using Marea.Eventing.Serialization;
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
