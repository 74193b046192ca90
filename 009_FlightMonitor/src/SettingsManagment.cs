/*
 * Builds the Settings tab and, depending on the AppMode setting, creates and enables the map,
 * telemetry, joystick, video, landing and alarm managers. Mode 1 only adds the settings view to
 * the secondary window. Mode 2 puts the view, scaled, into the main window's auxiliary tabs, and
 * mode 3 puts it into the secondary window; both of these modes enable the managers. The Start
 * button needs two clicks, and the second one starts the map, telemetry, joystick and video
 * managers.
 */
using System;

using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using IcarusControls.WPF;
using FlightMonitor.ControlsManagment;

using USAL;

using IcarusControls.WPF.MapControl;
using System.Windows.Threading;

using System.Windows.Media.Media3D;

namespace FlightMonitor
{
    /// <summary>
    /// This class is used to manage the Settings tab.
    /// It automatically loads into main windows all common user components.
    /// If the component settings are  modified in the runtime. This component 
    /// provides it.
    /// </summary>

    #region SettingsManagment
    public class SettingsManagment
    {
        #region Attributes
        private ExchangeArea area;
        private int appMode;
        private VasStatesManagment vasState;
        private MapManagment map;
        private TelemetryManagment telemetry;
        private JoystickManagment joystick;
        private VideoManagment video;
        private LandingManagment landing;
        private AlarmManagment alarms; 
        private Configurations settingview;
        private FlightPlanNotifications fpNotifications;

        #endregion Attributes

        #region SettingsManagmentMethods

        public SettingsManagment()
        {
            area = ExchangeArea.GetInstance();
        }

        public void RunApplication()
        {
            // Unlike ExchangeArea.RunApplication, this has no fallback, so a missing or
            // non-numeric value throws. The windows for the chosen mode must already be assigned
            // in the exchange area.
            appMode = Convert.ToInt32(area.ProgramSettings.Settings["AppMode"].Value);
            
            vasState = new VasStatesManagment();
            
            settingview = new Configurations();
            settingview.btmStart.Click += new RoutedEventHandler(btmStart_Click);

            TabItem settingTab = new TabItem();
            settingTab.Background = null;
            settingTab.Header = "Settings";

            // Mode 1 creates no managers, so they all stay null.
            if (appMode == 1)
            {
                settingTab.Content = settingview;
                area.SecondaryWindows.MainTabHost.Items.Add(settingTab);
            }
            else
            {
                map = new MapManagment();
                telemetry = new TelemetryManagment();
                joystick = new JoystickManagment();
                video = new VideoManagment();
                fpNotifications = new FlightPlanNotifications();
                landing = new LandingManagment();
                alarms = new AlarmManagment();

                // Any mode other than 1, 2 or 3 creates the managers but adds no tab and enables
                // none of them.
                if (appMode == 2)
                {
                    // A uniform stretch scales the settings view to fit the tab while keeping its
                    // proportions.
                    Viewbox box = new Viewbox();
                    box.Stretch = Stretch.Uniform;

                    box.Child = settingview;

                    settingTab.Content = box;
                    area.MainWindows.AuxTabHost.Items.Add(settingTab);

                    map.EnableControl();
                    telemetry.EnableControl();
                    video.EnableControl();
                    landing.EnableControl();
                    alarms.EnableControl();
                    joystick.EnableControl();
                }
                else if (appMode == 3)
                {
                    settingTab.Content = settingview;
                    area.SecondaryWindows.MainTabHost.Items.Add(settingTab);

                    map.EnableControl();
                    telemetry.EnableControl();
                    video.EnableControl();
                    landing.EnableControl();
                    alarms.EnableControl();
                    joystick.EnableControl();
                }
            }

        }

        #endregion SettingsManagmentMethods

        #region Events

        #region btmStart

        private void btmStart_Click(object sender, RoutedEventArgs e)
        {
            // Works as a two-step confirmation: the first click changes the label to OK?, and only
            // a click on OK? starts anything, restoring the label.
            if (settingview.btmStart.Content.ToString() == "Start")
            {
                settingview.btmStart.Content = "OK?";
            }
            else if (settingview.btmStart.Content.ToString() == "OK?")
            {
                settingview.btmStart.Content = "Start";

                // Managers exist only outside mode 1, as created in RunApplication; landing and
                // alarms are enabled there but are not started here.
                if (area.AppMode != 1)
                {
                    map.StartControl();
                    telemetry.StartControl();
                    joystick.StartControl();
                    video.StartControl();
                }
            }
        }

        #endregion btmStart

        #endregion Events
    }
    #endregion SettingsManagment
}
