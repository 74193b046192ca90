/*
 * Builds the row of alarm tiles in the main window and recolours them as component status reports
 * arrive. The constructor turns each bitmap resource into a WPF image source, wraps it in a
 * bordered tile and keys the tile by its Alarms value. It then places tiles in the main window's
 * alarms panel and subscribes to the ExchangeArea status event, so any component calling
 * UpdateComponentStatus on the shared ExchangeArea changes the matching tile's background. The
 * main window must already be registered in the ExchangeArea when this class is constructed,
 * because the constructor adds children to its panel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace FlightMonitor.ControlsManagment
{
    class AlarmManagment
    {
        /// <summary>
        /// Shared ExchangeArea instance through which the main window and the status event are
        /// reached.
        /// </summary>
        ExchangeArea area;
        /// <summary>
        /// One tile per alarm; the same Border object sits in the panel, so changing its Background
        /// here recolours what is on screen.
        /// </summary>
        Dictionary<Alarms, Border> alarms;

        public AlarmManagment()
        {
            area = ExchangeArea.GetInstance();
            alarms = new Dictionary<Alarms, Border>();
            // CreateBitmapSourceFromHBitmap turns the GDI bitmap into a BitmapSource; the zero
            // palette handle and empty rect take the whole bitmap. Dictionary.Add throws on a
            // repeated key, so each Alarms value may appear only once.
            alarms.Add(Alarms.CPUVoltage, GetBorder(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(global::FlightMonitor.Properties.Resources.VoltageCPU.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())));
            alarms.Add(Alarms.Engiene, GetBorder(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(global::FlightMonitor.Properties.Resources.Engine.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())));
            alarms.Add(Alarms.FlightPlan, GetBorder(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(global::FlightMonitor.Properties.Resources.FlightPlan.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())));
            alarms.Add(Alarms.GCSVoltage, GetBorder(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(global::FlightMonitor.Properties.Resources.GCSVoltage.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())));
            alarms.Add(Alarms.IMU, GetBorder(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(global::FlightMonitor.Properties.Resources.IMU.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())));
            alarms.Add(Alarms.Joystick, GetBorder(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(global::FlightMonitor.Properties.Resources.Joystick.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())));
            alarms.Add(Alarms.Temperature, GetBorder(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(global::FlightMonitor.Properties.Resources.Temperature.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())));
            alarms.Add(Alarms.Video, GetBorder(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(global::FlightMonitor.Properties.Resources.Video.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())));
            alarms.Add(Alarms.GeneralVoltage, GetBorder(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(global::FlightMonitor.Properties.Resources.VoltageCPU.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())));
            alarms.Add(Alarms.RadioLink, GetBorder(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(global::FlightMonitor.Properties.Resources.Antenna.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())));
            
            // The order of Children.Add sets the tiles' order in the panel's children; a Border
            // can have only one parent, so each tile is added once.
            area.MainWindows.alarms.Children.Add(alarms[Alarms.Joystick]);
            area.MainWindows.alarms.Children.Add(alarms[Alarms.Video]);
            area.MainWindows.alarms.Children.Add(alarms[Alarms.FlightPlan]);
            area.MainWindows.alarms.Children.Add(alarms[Alarms.RadioLink]);
            area.MainWindows.alarms.Children.Add(alarms[Alarms.IMU]);
            area.MainWindows.alarms.Children.Add(alarms[Alarms.Temperature]);
            area.MainWindows.alarms.Children.Add(alarms[Alarms.Engiene]);
            area.MainWindows.alarms.Children.Add(alarms[Alarms.CPUVoltage]);
            area.MainWindows.alarms.Children.Add(alarms[Alarms.GCSVoltage]);

            // From here on, status updates from any component reach area_NewComponentStatusUpdate.
            area.NewComponentStatusUpdate += new ExchangeArea.ComponentStatus(area_NewComponentStatusUpdate);
        }

        /// <summary>
        /// Maps the status code to a colour: 100 green, 101 light grey, 199 red; any other code
        /// leaves the colour unchanged. An alarm without a tile throws KeyNotFoundException, which
        /// the empty catch discards. E.g. (Alarms.Video, 199) turns the video tile red.
        /// </summary>
        void area_NewComponentStatusUpdate(Alarms alarm, int status)
        {
            try
            {
                if (status == 100)
                    alarms[alarm].Background = new SolidColorBrush(Colors.Green);
                if (status == 101)
                    alarms[alarm].Background = new SolidColorBrush(Colors.LightGray);
                if (status == 199)
                    alarms[alarm].Background = new SolidColorBrush(Colors.Red);
            }
            catch
            {
            }
        }

        public bool EnableControl()
        {
            try
            {                
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void SubscriveVariables()
        {
        }

        /// <summary>
        /// Creates a 50x50 tile with a 2-pixel border thickness and 5-pixel horizontal spacing; it
        /// starts light grey, the same colour status 101 sets. UniformToFill fills the tile while
        /// keeping the image's aspect ratio, cropping any overflow.
        /// </summary>
        public Border GetBorder(ImageSource source)
        {
            Border alarm = new Border()
            {
                Width = 50,
                Height = 50,
                Background = new SolidColorBrush(Colors.LightGray),
                Margin = new System.Windows.Thickness(5, 0, 5, 0),
                BorderThickness = new System.Windows.Thickness(2),
                CornerRadius = new System.Windows.CornerRadius(2),                                
            };
            alarm.Child = new Image()
            {                
                Source = source,
                Stretch = Stretch.UniformToFill
            };
            
            return alarm;
        }
    }
}
