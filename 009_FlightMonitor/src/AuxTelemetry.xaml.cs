/*
 * Shows auxiliary telemetry in text boxes. Each write-only property stores the new value and at
 * once rewrites its boxes, so the display reflects whatever was assigned last. Acceleration is
 * shown as given, wind is divided by the metres per second in one knot, and latitude and longitude
 * are converted from radians to degrees.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IcarusControls.WPF;
using USAL;
using VirtualAutopilotInterface;

namespace FlightMonitor
{
    /// <summary>
    /// Interaction logic for AuxTelemetry.xaml
    /// </summary>
    public partial class AuxTelemetry : UserControl
    {
        private Acceleration uavAcceleration;

        public Acceleration UavAcceleration
        {
            set
            {
                uavAcceleration = value;
                //Refresh txt boxes
                txtAccelerationX.Text = Math.Round(uavAcceleration.X, 2).ToString();
                // Values are rounded to two decimals; ToString uses the current culture, so the
                // decimal separator follows system settings.
                txtAccelerationY.Text = Math.Round(uavAcceleration.Y, 2).ToString();
                txtAccelerationZ.Text = Math.Round(uavAcceleration.Z, 2).ToString();
            }
        }
        private WindEstimated windeEstimated;

        public WindEstimated WindeEstimated
        {
            set
            {
                windeEstimated = value;
                //Refresh txtBoxes
                txtWindD.Text = Math.Round(windeEstimated.Down / 0.51444431010, 2).ToString();
                txtWindN.Text = Math.Round(windeEstimated.North / 0.51444431010, 2).ToString();
                txtWindE.Text = Math.Round(windeEstimated.East / 0.51444431010, 2).ToString();
            }
        }
        private Position uavPosition;

        public Position UavPosition
        {
            set
            {
                uavPosition = value;
                //Refresh txtBoxes
                txtLatitude.Text = Math.Round(uavPosition.Latitude * 180 / Math.PI, 6).ToString();
                txtLongitude.Text = Math.Round(uavPosition.Longitude * 180 / Math.PI, 6).ToString();
            }
        }

        public AuxTelemetry()
        {
            InitializeComponent();
        }
    }
}
