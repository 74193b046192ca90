/*
 * Lets an operator enter new altitude, bearing and speed values and publish them through the
 * ExchangeArea instance. The constructor subscribes to the three target variables and wires the
 * focus and button handlers. Sending takes two clicks: the first turns the button text to OK?, and
 * the second publishes each checked field whose text parses, converting its units first. A text
 * box that gains focus is handed to keyPad.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using USAL;
using IcarusControls.WPF;

namespace FlightMonitor
{
    /// <summary>
    /// Interaction logic for VasWindows.xaml
    /// </summary>
    public partial class VasWindows : UserControl
    {
        /// <summary>
        /// Instance from ExchangeArea.GetInstance, used for both subscribing and publishing.
        /// </summary>
        ExchangeArea area;
        public VasWindows()
        {
            this.InitializeComponent();
            txtAltitude.GotFocus+=new RoutedEventHandler(txt_GotFocus);
            txtBearing.GotFocus += new RoutedEventHandler(txt_GotFocus);
            txtSpeed.GotFocus += new RoutedEventHandler(txt_GotFocus);
            btmSend.Click += new RoutedEventHandler(btmSend_Click);
            btmCancel.Click += new RoutedEventHandler(btmCancel_Click);
            area = ExchangeArea.GetInstance();
            area.SubscriveVariable(VariableList.newUavAltitude);
            area.SubscriveVariable(VariableList.newUavBearing);
            area.SubscriveVariable(VariableList.newUavSpeed);
        }

        /// <summary>
        /// Cancel only resets the confirmation step and publishes nothing.
        /// </summary>
        private void btmCancel_Click(object sender, RoutedEventArgs e)
        {
            btmSend.Content = "Send";
        }

        private void btmSend_Click(object sender, RoutedEventArgs e)
        {
            // The button text holds the confirmation state, so any other text makes a click do
            // nothing.
            if (btmSend.Content.ToString() == "Send")
            {
                btmSend.Content = "OK?";
            }
            else if (btmSend.Content.ToString() == "OK?")
            {
                // Resetting first means the next click asks for confirmation again, whatever gets
                // published.
                btmSend.Content = "Send";
                double value;
                if (cbAltitude.IsChecked == true && double.TryParse(txtAltitude.Text, out value))
                {
                    // Converts feet to meters, so 1000 entered becomes about 304.8. The log shows
                    // the entered value rounded to two places.
                    area.PublishVariable(VariableList.newUavAltitude, new Altitude((float)(Convert.ToDouble(txtAltitude.Text) / 3.2808399)));
                    LogTerminal.NewMessage("Update UAV altitude: " + Math.Round(Convert.ToDouble(txtAltitude.Text), 2).ToString());
                }

                if (cbBearing.IsChecked == true && double.TryParse(txtBearing.Text, out value))
                {
                    // Converts degrees to radians, so 90 becomes about 1.571.
                    area.PublishVariable(VariableList.newUavBearing, new Bearing((float)(Convert.ToDouble(txtBearing.Text) * Math.PI / 180.0)));
                    LogTerminal.NewMessage("Update UAV bearing: " + Math.Round(Convert.ToDouble(txtBearing.Text), 2).ToString());
                }

                if (cbSpeed.IsChecked == true && double.TryParse(txtSpeed.Text, out value))
                {
                    // Converts knots to metres per second, so 100 becomes about 51.44. Only
                    // True_speed is set.
                    area.PublishVariable(VariableList.newUavSpeed, new Speed() { True_speed = (float)(Convert.ToDouble(txtSpeed.Text) * 0.5144443101) });
                    LogTerminal.NewMessage("Update UAV speed: " + Math.Round(Convert.ToDouble(txtSpeed.Text), 2).ToString());
                }
            }
        }

        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            keyPad.Currenttxt = sender as TextBox;
        }
    }
}
