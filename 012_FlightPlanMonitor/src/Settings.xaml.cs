/*
 * Lets the user choose the flight plan layer's colors for selected lines, unselected lines and
 * text, and which leg information it labels. Each of the three combo boxes holds one 25×25 swatch
 * for every static property of Colors. Picking a swatch copies its brush to FP_flightPlanLayer
 * through ExchangeArea. Three check boxes act as mutually exclusive options: checking one unchecks
 * the other two and sets ChangeLegInformation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using IcarusControls.WPF.MapControl;

namespace FlightPlanMonitor
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        public Settings()
        {
            InitializeComponent();
            // Colors exposes each named color as a static property, so reflection yields the whole
            // named palette.
            Type myType = typeof(System.Windows.Media.Colors);
            System.Reflection.PropertyInfo[] properties = myType.GetProperties();
            foreach (System.Reflection.PropertyInfo info in properties)
            {
                // GetValue on a static property ignores its target, so the Color passed here is
                // never read. Each box gets its own Rectangle because a WPF element can have only
                // one parent.
                this.cmdSelected.Items.Add(new
                    Rectangle
                {
                    Height = 25,
                    Width = 25,
                    Fill = new SolidColorBrush((Color)info.GetValue(new Color(), null))
                });

                this.cmdText.Items.Add(new
                    Rectangle
                {
                    Height = 25,
                    Width = 25,
                    Fill = new SolidColorBrush((Color)info.GetValue(new Color(), null))
                });

                this.cmdUnselected.Items.Add(new
                Rectangle
                {
                    Height = 25,
                    Width = 25,
                    Fill = new SolidColorBrush((Color)info.GetValue(new Color(), null))
                });
            }

            // Handlers are attached after filling, and no item starts selected, so nothing reaches
            // the layer until the user chooses.
            this.cmdSelected.SelectionChanged += new SelectionChangedEventHandler(cmdSelected_SelectionChanged);
            this.cmdText.SelectionChanged += new SelectionChangedEventHandler(cmdText_SelectionChanged);
            this.cmdUnselected.SelectionChanged += new SelectionChangedEventHandler(cmdUnselected_SelectionChanged);

            this.chbAltitude.Checked += new RoutedEventHandler(chbAltitude_Checked);
            this.chbHeading.Checked += new RoutedEventHandler(chbHeading_Checked);
            this.chbNone.Checked += new RoutedEventHandler(chbNone_Checked);
             
        }

        void chbNone_Checked(object sender, RoutedEventArgs e)
        {
            // Unchecked events are not handled, so clearing the other boxes triggers no handler;
            // only the chosen option updates the layer.
            this.chbAltitude.IsChecked = false;
            this.chbHeading.IsChecked = false;
            ExchangeArea.getInstance().FP_flightPlanLayer.ChangeLegInformation = LegInformation.None;

        }

        void chbHeading_Checked(object sender, RoutedEventArgs e)
        {
            this.chbAltitude.IsChecked = false;
            this.chbNone.IsChecked = false;
            ExchangeArea.getInstance().FP_flightPlanLayer.ChangeLegInformation = LegInformation.Heading;
        }

        void chbAltitude_Checked(object sender, RoutedEventArgs e)
        {
            this.chbHeading.IsChecked = false;
            this.chbNone.IsChecked = false;
            ExchangeArea.getInstance().FP_flightPlanLayer.ChangeLegInformation = LegInformation.Altitude;
        }

        void cmdUnselected_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The brush is read back from the selected swatch's Fill; the null check covers a
            // cleared selection.
            if (this.cmdUnselected.SelectedItem != null)
                ExchangeArea.getInstance().FP_flightPlanLayer.UnSelectedLine = 
                    (SolidColorBrush)((Rectangle)this.cmdUnselected.SelectedItem).Fill;
        }

        void cmdText_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cmdText.SelectedItem != null)
                ExchangeArea.getInstance().FP_flightPlanLayer.TextColor = 
                    (SolidColorBrush)((Rectangle)this.cmdText.SelectedItem).Fill;
        }

        void cmdSelected_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cmdSelected.SelectedItem != null)
                ExchangeArea.getInstance().FP_flightPlanLayer.SelectedLine = 
                    (SolidColorBrush)((Rectangle)this.cmdSelected.SelectedItem).Fill;
        }
    }
}
