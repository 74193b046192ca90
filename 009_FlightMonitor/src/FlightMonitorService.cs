using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using log4net;
using Marea;

namespace FlightMonitor
{
    /// <summary>
    /// Middleware service of the flight monitor: hands the container to the exchange area, opens
    /// the windows (RunApplication) and passes the variables and events it subscribed to on to the
    /// exchange area. The work that touches WPF runs in methods of its own, so that where WPF is
    /// absent Start logs the failure and returns false.
    /// </summary>
    public class FlightMonitorService : IService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The plate prefix of the published names ("ECEPL."), known once the settings are read.
        /// </summary>
        private string plate = string.Empty;

        public bool Start(IServiceContainer container)
        {
            try
            {
                Open(container);
                return true;
            }
            catch (Exception e)
            {
                log.Error("FlightMonitor cannot start: " + e.Message);
                return false;
            }
        }

        private void Open(IServiceContainer container)
        {
            ExchangeArea area = ExchangeArea.GetInstance();
            area.Container = container;
            area.Service = this;
            plate = area.UavPlate;
            container.RegisterService(this);
            area.RunApplication();
        }

        public bool Stop(IServiceContainer container)
        {
            try
            {
                Close();
            }
            catch (Exception e)
            {
                log.Error("FlightMonitor windows not closed: " + e.Message);
            }
            container.UnregisterService(this);
            return true;
        }

        private void Close()
        {
            Window window = (Window)ExchangeArea.GetInstance().MainWindows ?? ExchangeArea.GetInstance().SecondaryWindows;
            if (window != null)
                window.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
        }

        public void VariableChanged(string id, object value)
        {
            ExchangeArea.GetInstance().SetVariableChange(id, value);
        }

        public void EventFired(string id, object value)
        {
            ExchangeArea.GetInstance().SetEventFired(id, value);
        }

        public object FunctionCall(string id, object[] parameters)
        {
            return null;
        }

        /// <summary>
        /// The set-points and commands the monitor publishes to the autopilot.
        /// </summary>
        public ServiceDescription GetDescription()
        {
            ServiceDescription sd = new ServiceDescription();
            sd.Name = "FlightMonitor Service";
            sd.Description = "Flight monitor";
            VariableList[] published = { VariableList.deflectionSurfaceControl, VariableList.ChangeVasState,
                VariableList.newUavAltitude, VariableList.newUavBearing, VariableList.newUavSpeed };
            sd.Variables = Array.ConvertAll(published, v => new VariableDescription { Name = plate + v });
            return sd;
        }
    }
}
