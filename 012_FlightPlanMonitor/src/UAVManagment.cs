/*
 * Shows the vehicle on the map. The constructor subscribes the position and angle variables. Start
 * adds a tracked layer and polls ExchangeArea's latest telemetry every two seconds, passing yaw as
 * heading and the position to the layer.
 */
using System;
using System.Windows.Threading;
using IcarusControls.WPF.MapControl;

namespace FlightPlanMonitor
{
    class UAVManagment
    {
        private DispatcherTimer timer;
        private UavMapControlLayer layer;
        private UcMapControl mapControl;

        public UAVManagment()
        {
            ExchangeArea.getInstance().SubscribeVariable("uavposition");
            ExchangeArea.getInstance().SubscribeVariable("uavangles");
        }

        private void TimerTick(object o, EventArgs e)
        {
            UavTelemetry telemetry = ExchangeArea.getInstance().telemetry;
            if (telemetry != null)
            {
                if (telemetry.UavAngles != null)
                    layer.UpdateHeading = (double)telemetry.UavAngles.Yaw;
                if (telemetry.UavPosition != null)
                    layer.UpdateGPSPosition(telemetry.UavPosition);
            }
        }

        public void Start(UcMapControl mapControl)
        {
            // Repeated Start calls are ignored once a layer exists, so one layer and one timer are
            // created at most.
            if (layer == null)
            {
                layer = new UavMapControlLayer("");
                mapControl.AddNewLayer(layer);
                layer.TrackVisibility = true;
                // The timer runs on the layer's dispatcher, so each tick updates the layer on its
                // own thread.
                timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 2000), DispatcherPriority.Background,
                    new EventHandler(TimerTick), layer.Dispatcher);
                timer.Start();
            }
        }

        /// <summary>
        /// Stop halts polling but leaves the layer on the map; a later Start does not restart the
        /// timer, because the layer already exists.
        /// </summary>
        public void Stop()
        {
            if (timer != null)
                timer.Stop();
        }
    }
}
