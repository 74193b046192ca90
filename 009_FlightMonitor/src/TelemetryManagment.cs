/*
 * EnableControl must run before StartControl: it adds the panel to the main window's PFD grid and
 * subscribes to position, acceleration and estimated wind. StartControl then creates a one-second
 * DispatcherTimer. Each tick copies the latest values held by the exchange area into the panel, so
 * the screen can lag the data by up to a second.
 */
using System;
using System.Windows.Threading;
using IcarusControls.WPF;

namespace FlightMonitor
{
    /// <summary>
    /// Shows the telemetry panel (position, accelerations, estimated wind) in the main window and
    /// refreshes it once a second from the exchange area.
    /// </summary>
    public class TelemetryManagment
    {
        private ExchangeArea area;
        private AuxTelemetry telemetryControl;
        private DispatcherTimer timer;

        public TelemetryManagment()
        {
            area = ExchangeArea.GetInstance();
            telemetryControl = new AuxTelemetry();
        }

        public bool EnableControl()
        {
            try
            {
                area.MainWindows.pfdGrid.Children.Add(telemetryControl);
                area.SubscriveVariable(VariableList.uavposition);
                area.SubscriveVariable(VariableList.uavacceleration);
                area.SubscriveVariable(VariableList.windestimated);
                return true;
            }
            catch
            {
                LogTerminal.NewErrorMessage("Can not enable telemetry, Check Configurations");
                return false;
            }
        }

        public bool StartControl()
        {
            try
            {
                // The timer runs on the panel's own dispatcher, so Tick can set the control's
                // properties directly, without BeginInvoke.
                timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 1000), DispatcherPriority.Normal, Tick, telemetryControl.Dispatcher);
                timer.Start();
                return true;
            }
            catch
            {
                LogTerminal.NewErrorMessage("Can not start telemetry");
                return false;
            }
        }

        private void Tick(object sender, EventArgs e)
        {
            // Values still null, before their first report arrives, are skipped, and the panel
            // keeps what it showed last.
            if (area.Position != null) telemetryControl.UavPosition = area.Position;
            if (area.Acceleration != null) telemetryControl.UavAcceleration = area.Acceleration;
            if (area.WindEstimated != null) telemetryControl.WindeEstimated = area.WindEstimated;
        }
    }
}
