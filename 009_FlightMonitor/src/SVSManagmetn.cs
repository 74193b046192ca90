/*
 * Manages a synthetic vision view. EnableControl puts an SVS control into the main window's video
 * border and initialises it. StartControl then runs a one-second DispatcherTimer on that control's
 * dispatcher, and each tick copies the shared position and attitude from the exchange area into
 * the view. EnableControl, DisableControl and StartControl catch exceptions and return false, and
 * EnableControl and StartControl also log an error.
 */
using System;
using IcarusControls.WPF.SVS;
using System.Windows;
using System.Windows.Threading;

namespace FlightMonitor
{
    class SVSManagmetn
    {

        #region Attributes
        private ExchangeArea area;
        private Xmlconfig settings;
        private SVS svs = new SVS();
        private DispatcherTimer timer;
        #endregion
        #region Constructor
        public SVSManagmetn()
        {
            area = ExchangeArea.GetInstance();
            settings = area.ProgramSettings;
            svs = new SVS();

}
        #endregion
        #region Properties
        public Xmlconfig Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        #endregion

        #region Functions
        public bool EnableControl()
        {
            try
            {
                // Any exception in these three steps, including one from a main window that is not
                // set yet, returns false after logging.
                area.MainWindows.videoBorder.Child = svs;
                svs.InitControl();
                this.LoadSettings();
                return true;

            }
            catch
            {
                IcarusControls.WPF.LogTerminal.NewErrorMessage("Can not enable video preview, Check Configurations");
                return false;
            }
        }


        public bool DisableControl()
        {
            try
            {
                area.MainWindows.videoBorder.Child = null;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool StartControl()
        {
            try
            {
                
                // Passing svs.Dispatcher runs Tick on the view's own UI thread, and the 1000 ms
                // interval gives one update per second.
                timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 1000), DispatcherPriority.Normal, Tick, svs.Dispatcher);
                timer.Start();

                return true;
            }
            catch (Exception )
            {
                IcarusControls.WPF.LogTerminal.NewErrorMessage("Can not start video device");
                return false;
            }
        }

        public bool StopControl()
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

        public void LoadSettings()
        {
        }

        private void Tick(object sender, EventArgs e)
        {
            // Ticks do nothing until the exchange area holds both a position and attitude angles.
            if (area.Position != null && area.Angles != null)
                svs.SetData(area.Position.Latitude, area.Position.Longitude,area.Position.Altitude, area.Angles.Roll,area.Angles.Pitch,area.Angles.Yaw);
        }

        #endregion

    }
}
