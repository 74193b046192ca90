using IcarusControls.WPF;
using USAL;
using System.Windows;
using System.Windows.Threading;

namespace FlightMonitor
{
}
