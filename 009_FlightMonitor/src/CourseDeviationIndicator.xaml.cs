/*
 * Drives a course deviation gauge, moving two needle lines on a canvas in proportion to the
 * horizontal and vertical error. The needles sit over bezel and sphere images loaded from embedded
 * bitmap resources. The gauge starts switched off and disabled, with a grey OFF label showing.
 * SetGauge switches it on and turns that label into a red RNG flag. It then either hides the flag
 * and positions the needles, or shows the flag when either error is beyond its maximum.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FlightMonitor
{
    /// <summary>
    /// Interaction logic for CourseDeviationIndicator.xaml
    /// </summary>
    public partial class CourseDeviationIndicator : UserControl
    {
        public enum Mode
        {
            penetrating,
            tracking,
            pipe
        }

        public CourseDeviationIndicator()
        {
            InitializeComponent();

            // GetHbitmap produces a GDI bitmap from the resource, and WPF converts it into a
            // BitmapSource for the image.
            imgBezel.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                  FlightMonitor.Properties.Resources.bezel.GetHbitmap(),
                                  IntPtr.Zero,
                                  System.Windows.Int32Rect.Empty,
                                  System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            imgSphere.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                  FlightMonitor.Properties.Resources.sphere150x150_black.GetHbitmap(),
                                  IntPtr.Zero,
                                  System.Windows.Int32Rect.Empty,
                                  System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            // The gauge stays in the OFF state until the first SetGauge call.
            SetOff();

        }

        // Values should be between -MAX to +MAX
        public void SetGauge(
           double valHorizontalError_current, 
           double valVerticalError_current,

           double valMaxHorizontalError_maximum,
           double valVerticalError_maximum)
        {
            // SetOn runs on every call, so whenever this method shows the flag it reads RNG rather
            // than OFF.
            SetOn();
            // If in range, display data
            if (Math.Abs(valHorizontalError_current) <= valMaxHorizontalError_maximum
                && Math.Abs(valVerticalError_current) <= valVerticalError_maximum)
            {
                HideOutOfRange();

                // This scales the Image width to the maximum horizontal or vertical error
                double valScaleH = 70 / valMaxHorizontalError_maximum;
                // Example: a maximum of 10 gives 7 pixels per unit. An error of +5 then puts the
                // line at 74 - 35 = 39 and an error of -5 puts it at 109, and full-scale errors
                // land 70 pixels either side of 74.
                double valScaleV = 70 / valVerticalError_maximum;

                // Horizontal error
                Canvas.SetLeft(lineHorizontalError, 74 - valHorizontalError_current * valScaleH);
                // Vartical error
                Canvas.SetTop(lineVerticalError, 74 - valVerticalError_current * valScaleV);
            }
            else
                ShowOutOfRange();
        }


        /// <summary>
        /// Shows the flag label, with whatever text and colours SetOn or SetOff last set.
        /// </summary>
        public void ShowOutOfRange()
        {
            tbOOR.Visibility = Visibility.Visible;
            
        }

        public void HideOutOfRange()
        {
            // Hidden rather than Collapsed keeps the layout space the label occupies.
            tbOOR.Visibility = Visibility.Hidden;
           
        }

        /// <summary>
        /// Disables the control and shows a grey OFF flag, leaving the needles at their last
        /// positions.
        /// </summary>
        public void SetOff()
        {
            this.IsEnabled = false;
            tbOOR.Text = "OFF";
            tbOOR.Background = Brushes.DarkGray;
            tbOOR.Foreground = Brushes.White;
            this.ShowOutOfRange();
        }

        /// <summary>
        /// Enables the control and restyles the flag as a red RNG label without changing its
        /// visibility, so the caller decides whether it shows.
        /// </summary>
        public void SetOn()
        {
            this.IsEnabled = true;
            tbOOR.Text = "RNG";
            tbOOR.Background = Brushes.Red;
            tbOOR.Foreground = Brushes.Black;

        }
    }
}
