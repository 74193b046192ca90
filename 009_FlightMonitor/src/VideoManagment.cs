/*
 * Manages the preview in the main window's video area, using the SVS control when the configured
 * device name is "GoogleDevice" and the capture video control otherwise. EnableControl reads the
 * settings and places the chosen control; StartControl starts it, and for SVS a 100 ms timer feeds
 * it position and attitude from the ExchangeArea. Enable and Start report status 100 to the Video
 * alarm on success and 199 on failure, turning its tile green or red. EnableControl must run
 * first, since only LoadSettings sets videoSettings.
 */
using System;
using IcarusControls.WPF.Video;
using IcarusControls.WPF;
using System.Windows;
using System.Windows.Threading;
using IcarusControls.WPF.SVS;

namespace FlightMonitor
{
    public class VideoManagment
    {
        ExchangeArea area;
        Xmlconfig settings;
        uC_VideoControl videoControl;
        VideoConfigurations videoSettings;
        private SVS svs = new SVS();
        /// <summary>
        /// Created in StartControl for the SVS path only; Tick stops it.
        /// </summary>
        private DispatcherTimer timer;

        public VideoManagment()
        {
            area = ExchangeArea.GetInstance();
            settings = area.ProgramSettings;
            videoControl = new uC_VideoControl();
            svs = new SVS();
        }

        /// <summary>
        /// A replaced Settings object only takes effect at the next LoadSettings call, which
        /// EnableControl makes.
        /// </summary>
        public Xmlconfig Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public bool EnableControl()
        {
            try
            {
                LoadSettings();
                // Both controls are created in the constructor; only the chosen one becomes the
                // border's child. The SVS control is placed in the tree before InitControl runs.
                if (videoSettings.DeviceName == "GoogleDevice")
                {
                    area.MainWindows.videoBorder.Child = svs;
                   svs.InitControl();
                }
                else
                    area.MainWindows.videoBorder.Child = videoControl;
                
                area.UpdateComponentStatus(Alarms.Video, 100);
                return true;
            }
            catch
            {
                // Any failure, including an exception from LoadSettings, marks the video tile red.
                area.UpdateComponentStatus(Alarms.Video, 199);
                LogTerminal.NewErrorMessage("Can not enable video preview, Check Configurations");
                return false;
            }
        }

        public bool DisableControl()
        {
            try
            {                
                // Removing the child takes the preview off screen; the control objects are kept
                // for a later EnableControl.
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
                // If EnableControl has not run, videoSettings is null and the exception lands in
                // the catch below, returning false.
                if (videoSettings.DeviceName == "GoogleDevice")
                {
                    svs.StartControl();
                    // The timer runs on the SVS control's dispatcher, so Tick calls SetData on
                    // that thread every 100 ms.
                    timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), DispatcherPriority.Normal, Tick, svs.Dispatcher);
                    timer.Start();
                }
                else
                {
                    // The capture control receives the settings loaded by EnableControl before it
                    // starts.
                    videoControl.VideoSettings = videoSettings;
                    videoControl.Start();
                }
                area.UpdateComponentStatus(Alarms.Video, 100);
                return true;
            }
            catch
            {
                LogTerminal.NewErrorMessage("Can not start video device");
                area.UpdateComponentStatus(Alarms.Video, 199);
                return false;
            }
        }

        public bool StopControl()
        {
            try
            {
                // Only the capture control is stopped; an SVS timer keeps running until SetData
                // returns false.
                if (videoSettings.DeviceName != "GoogleDevice")
                {
                    videoControl.Stop();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads five values in the order device, compression, frames, height, width. A
        /// FormatException in a numeric value keeps the device and compression already read but
        /// sets frames, width and height to zero, e.g. Frames "abc" gives (device, compression, 0,
        /// 0, 0). Other exceptions are not caught here and reach the caller.
        /// </summary>
        public void LoadSettings()
        {
            string selectedDEvice = string.Empty;
            string compressor = string.Empty;
            double frames = 0;
            int width = 0;
            int heigth = 0;
            try
            {
                selectedDEvice = settings.Settings["VideoConfigurations/Video/Device"].Value;
                compressor = settings.Settings["VideoConfigurations/Video/Compression"].Value;
                frames = Convert.ToDouble(settings.Settings["VideoConfigurations/Video/Frames"].Value);
                heigth = Convert.ToInt32(settings.Settings["VideoConfigurations/Video/Height"].Value);
                width = Convert.ToInt32(settings.Settings["VideoConfigurations/Video/Width"].Value);
            }
            catch (FormatException)
            {
                videoSettings = new VideoConfigurations(selectedDEvice, compressor, 0, 0, 0);
                return;
            }
            // The constructor takes width before height, the reverse of the order they were read
            // in.
            videoSettings = new VideoConfigurations(selectedDEvice, compressor, frames, width, heigth);
        }

        private void Tick(object sender, EventArgs e)
        {
            // Data is sent only once both position and attitude exist in the ExchangeArea; until
            // then ticks do nothing.
            if (area.Position != null && area.Angles != null)
            {
                if (!svs.SetData(area.Position.Latitude, area.Position.Longitude, area.Position.Altitude, area.Angles.Roll, area.Angles.Pitch, area.Angles.Yaw))
                    timer.Stop();
            }
        }
    }
}
