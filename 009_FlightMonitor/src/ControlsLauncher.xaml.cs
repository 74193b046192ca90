/*
 * Hosts the buttons that start the joystick, map, PFD telemetry and video controls, and places
 * itself in a tab beside the VAS state screen. Each click handler creates its manager the first
 * time it runs. It then calls EnableControl, followed by StartControl, and flags the button with
 * an error if either call fails. Every click also sets the shared main window's minimum width to
 * 1280. The VAS state manager is created in the constructor, so it already exists when
 * PlaceControl uses it.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace FlightMonitor
{
    /// <summary>
    /// Interaction logic for ControlsLauncher.xaml
    /// </summary>
    public partial class ControlsLauncher : UserControl
    {

        #region Attributes
        ExchangeArea area;
        Xmlconfig settings;
        JoystickManagment joystickManagment;
        VideoManagment videoManagment;
        TelemetryManagment pfdManagment;
        VasStatesManagment vasstateManagment;
        LandingManagment landingManagment;
        MapManagment mapManagment;

        

        #endregion


        #region Constructor
        public ControlsLauncher()
        {
            
            InitializeComponent();

            btmJoystick.AcceptedClick += new EventHandler(btmJoystick_AcceptedClick);
            btmMap.AcceptedClick += new EventHandler(btmMap_AcceptedClick);
            btmPFD.AcceptedClick += new EventHandler(btmPFD_AcceptedClick);
            btmVideo.AcceptedClick += new EventHandler(btmVideo_AcceptedClick);
            // The shared ExchangeArea singleton holds the main window that the click handlers and
            // PlaceControl change.
            area = ExchangeArea.GetInstance();

            // Constructing this manager also subscribes to the vasstate variable and may add its
            // own tab, depending on the application mode.
            vasstateManagment = new VasStatesManagment();
        }

        #endregion

        #region Methods
        void btmVideo_AcceptedClick(object sender, EventArgs e)
        {
            // Repeated clicks reuse the same manager, enabling and starting it again instead of
            // creating a new one.
            if(videoManagment == null)
                videoManagment = new VideoManagment();
        
            // Because || short-circuits, StartControl is skipped when EnableControl returns false,
            // and a false from either call flags the button.
            if (!videoManagment.EnableControl()|| !videoManagment.StartControl())
                btmVideo.Error();

            area.MainWindows.MinWidth = 1280;
        }

        void btmPFD_AcceptedClick(object sender, EventArgs e)
        {
            if( pfdManagment == null)
               pfdManagment = new TelemetryManagment();
            if (!pfdManagment.EnableControl() || !pfdManagment.StartControl())
                    btmPFD.Error();
            area.MainWindows.MinWidth = 1280;
        }

        void btmMap_AcceptedClick(object sender, EventArgs e)
        {
            if (mapManagment == null)
                mapManagment = new MapManagment();
            if (!mapManagment.EnableControl() || !mapManagment.StartControl())
                btmMap.Error();
            area.MainWindows.MinWidth = 1280;
        }

        void btmJoystick_AcceptedClick(object sender, EventArgs e)
        {
            if (joystickManagment == null)
                joystickManagment = new JoystickManagment();
            if (!joystickManagment.EnableControl()|| !joystickManagment.StartControl())
                btmJoystick.Error();
            area.MainWindows.MinWidth = 1280;
        }

        /// <summary>
        /// Builds a tab host with a "Vas States" tab and a "Configurations" tab, each holding a
        /// uniform-stretch Viewbox, and appends it to the main window's custom grid.
        /// </summary>
        public void PlaceControl()
        {
            TabControl hostTabControl = new TabControl();
            hostTabControl.Background = null;

            TabItem vasTabItem = new TabItem();
            vasTabItem.Background = null;
            vasTabItem.Header = "Vas States";
            
            Viewbox vasViewBox = new Viewbox();
            vasViewBox.Stretch = System.Windows.Media.Stretch.Uniform;
            vasViewBox.Child = vasstateManagment.VasStateControl;
            vasTabItem.Content = vasViewBox;
            
            hostTabControl.Items.Add(vasTabItem);

            TabItem settingsTabItem = new TabItem();
            settingsTabItem.Background = null;
            settingsTabItem.Header="Configurations";
            Viewbox settingsViewBox = new Viewbox();
            settingsViewBox.Stretch = System.Windows.Media.Stretch.Uniform;
            // This control becomes the Viewbox child, and WPF lets an element have only one
            // parent, so it must have no other parent at this point.
            settingsViewBox.Child = this;
            settingsTabItem.Content=settingsViewBox;
            hostTabControl.Items.Add(settingsTabItem);

            area.MainWindows.customGrid.Children.Add(hostTabControl);
        }
        #endregion
    }
}
