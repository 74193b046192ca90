/*
 * Builds a settings panel that shows the saved joystick, video and application-mode settings and
 * writes them to a new XML configuration file. The constructor fills each group's controls from
 * area.ProgramSettings. Two device combo boxes drive previews. Choosing a joystick starts a 100 ms
 * DispatcherTimer that mirrors its axes and buttons on sliders and ellipses. Choosing a capture
 * device loads that device's frame-rate range and frame sizes. Saving takes two clicks on btmSend,
 * then replaces area.ProgramSettings, writes every group, commits, closes the main and secondary
 * windows and stops area.Service.
 */
using System;
using System.Windows;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using IcarusControls.WPF;
using VirtualAutopilotInterface;

using Microsoft.Win32;
using JoystickInterface;
using DirectX.Capture;

namespace FlightMonitor
{
    public partial class Configurations : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Shared exchange object; its ProgramSettings supplies the values shown here and receives
        /// the values saved.
        /// </summary>
        private ExchangeArea area;
        private Filters videoFilters;
        /// <summary>
        /// Device used only for the live preview in Tick; it is reacquired whenever cmbDevice
        /// changes.
        /// </summary>
        private JoystickInterface.Joystick joystickDevice;
        /// <summary>
        /// Preview poll timer, created in JoystickInitcializeSettings, restarted by a device change
        /// and stopped by save or cancel.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// The eight axis and button mapping combo boxes; each one's Tag is the key suffix under
        /// JoystickConfigurations/ used both to load and to save it.
        /// </summary>
        private List<ComboBox> cmbList;
        /// <summary>
        /// Reused save dialog that offers only .xml files.
        /// </summary>
        private SaveFileDialog filedialog;

        public Configurations()
	    {
            InitializeComponent();
            this.area = ExchangeArea.GetInstance();
            this.cmbList = new List<ComboBox>();

            LostFocus += new System.Windows.RoutedEventHandler(Configurations_LostFocus);

            //JoystickControls
            JoystickInitcializeSettings();

            //VideoControls
            VideoInitializeSettings();

            //Buttons
            btmCancel.Click += new System.Windows.RoutedEventHandler(btmCancel_Click);
            btmSend.Click += new System.Windows.RoutedEventHandler(btmSend_Click);

            filedialog = new SaveFileDialog();
            filedialog.DefaultExt = ".xml";
            filedialog.Filter = "Configuration files (.xml)|*.xml";

            // A missing or unreadable UAVPlate setting leaves the text box empty instead of
            // failing construction.
            try
            {
                this.txtUavPlate.Text = area.ProgramSettings.Settings["UAVPlate"].Value;
            }
            catch
            {
                txtUavPlate.Text = string.Empty;
            }

            // AppMode 1, 2 and 3 select Lite, OneScreen and Full, the same codes btmSend_Click
            // writes back; any other value leaves all three unchecked.
            if (area.AppMode == 1) this.cbLite.IsChecked = true;
            if (area.AppMode == 2) this.cbOneScreen.IsChecked = true;
            if (area.AppMode == 3) this.cbFull.IsChecked = true;

	    }

        /// <summary>
        /// Two-step confirmation: the first click only relabels the button to OK?, and the second
        /// restores Save and opens the file dialog. Cancelling the dialog saves nothing.
        /// </summary>
        private void btmSend_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (btmSend.Content.ToString().Equals("Save")) btmSend.Content = "OK?";
            else
            {
                btmSend.Content = "Save";
                string path;

                if (filedialog.ShowDialog() == true)
                {
                    path = filedialog.FileName;
                    // A new Xmlconfig for the chosen path replaces the shared settings before
                    // anything is written, so every value below comes from the controls, not from
                    // the previously loaded file.
                    this.area.ProgramSettings = new Xmlconfig(path, true);
                    this.area.ProgramSettings.Settings["UAVPlate"].Value = txtUavPlate.Text;
                    // The boxes are checked in Full, OneScreen, Lite order, so if more than one is
                    // checked the last match wins (Lite over OneScreen over Full). With none
                    // checked, AppMode is not written here.
                    if (cbFull.IsChecked == true) this.area.ProgramSettings.Settings["AppMode"].Value = "3";
                    if (cbOneScreen.IsChecked == true) this.area.ProgramSettings.Settings["AppMode"].Value = "2";
                    if (cbLite.IsChecked == true) this.area.ProgramSettings.Settings["AppMode"].Value = "1";

                    this.JoystickWriteConfigurations();
                    this.VideoWriteConfigurations();
                    // Commit runs only after all three groups have been written into the new
                    // settings.
                    this.area.ProgramSettings.Commit();

                    // After saving, any open main or secondary window is closed and area.Service
                    // is stopped with area.Container.
                    if (this.area.MainWindows != null)
                    this.area.MainWindows.Close();
                    if (this.area.SecondaryWindows != null)
                    this.area.SecondaryWindows.Close();

                    this.area.Service.Stop(this.area.Container) ;
                }
            }
            // This runs on every click, including the first, so the joystick preview stops as soon
            // as Save is pressed.
            if (this.timer != null)
                timer.Stop();
        }

        /// <summary>
        /// Abandons a pending save confirmation and stops the preview; btmStart's caption is reset
        /// here too.
        /// </summary>
        private void btmCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.timer != null)
                timer.Stop();

            btmStart.Content = "Start";
            btmSend.Content = "Save";
        }

        private void Configurations_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void VideoInitializeSettings()
        {
            // Filters enumerates the capture devices and compressors used to fill the combo boxes.
            this.videoFilters = new Filters();

            this.cmdVideoDevice.SelectionChanged += new SelectionChangedEventHandler(this.cmdVideoDevice_SelectionChanged);
            this.btmMasFrames.Click += new RoutedEventHandler(this.btmMasFrames_Click);
            this.btmMenosFrames.Click += new RoutedEventHandler(this.btmMenosFrames_Click);

            foreach (Filter f in this.videoFilters.VideoInputDevices)
            {
                cmdVideoDevice.Items.Add(f.Name);
            }
            // None and GoogleDevice are extra entries beyond the enumerated devices;
            // cmdVideoDevice_SelectionChanged gives neither of them capture options.
            this.cmdVideoDevice.Items.Add("None");
            cmdVideoDevice.Items.Add("GoogleDevice");


            foreach (Filter f in videoFilters.VideoCompressors)
            {
                cmdVideoCompression.Items.Add(f.Name);
            }
            this.cmdVideoCompression.Items.Add("None");

            // Only None at first; real sizes are added when a capture device is selected.
            this.cmdVideoSize.Items.Add("None");

            try
            {
                // The device must be restored first. Selecting it raises SelectionChanged, which
                // sets the frame range and fills cmdVideoSize, so the frame and size values below
                // can apply. An exception on any line skips the rest and keeps whatever was set so
                // far.
                this.cmdVideoDevice.SelectedItem = area.ProgramSettings.Settings["VideoConfigurations/Video/Device"].Value;
                this.cmdVideoCompression.SelectedItem = area.ProgramSettings.Settings["VideoConfigurations/Video/Compression"].Value;
                this.slideFrame.Value = Convert.ToInt32(area.ProgramSettings.Settings["VideoConfigurations/Video/Frames"].Value);
                // Sizes are stored as separate Width and Height values and recombined as WxH to
                // match the items in cmdVideoSize, e.g. 640 and 480 become 640x480.
                if (area.ProgramSettings.Settings["VideoConfigurations/Video/Width"].Value != "None")
                    this.cmdVideoSize.SelectedItem = area.ProgramSettings.Settings["VideoConfigurations/Video/Width"].Value + "x" + area.ProgramSettings.Settings["VideoConfigurations/Video/Height"].Value;
                else
                    cmdVideoSize.SelectedItem = "None";
            }
            catch
            { 
                
            }
        }

        /// <summary>
        /// Steps the frame rate down by 5; the Slider keeps the value within its Minimum and
        /// Maximum.
        /// </summary>
        private void btmMenosFrames_Click(object sender, System.Windows.RoutedEventArgs e)        {

            this.slideFrame.Value = this.slideFrame.Value - 5;
        }

        private void btmMasFrames_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.slideFrame.Value = this.slideFrame.Value + 5;
        }

        private void cmdVideoDevice_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (cmdVideoDevice.SelectedItem.ToString() != string.Empty)
            {
                // A filter that is not found or a Capture that fails is swallowed, leaving the
                // controls as they were before the selection.
                try
                {
                    // GoogleDevice and None have no capture capabilities, so the frame,
                    // compression and size controls are disabled without building a Capture.
                    if (cmdVideoDevice.SelectedItem.ToString() == "GoogleDevice" || cmdVideoDevice.SelectedItem.ToString() == "None")
                    {
                        this.slideFrame.IsEnabled = false;
                        this.cmdVideoCompression.IsEnabled = false;
                        this.btmMasFrames.IsEnabled = false;
                        this.btmMenosFrames.IsEnabled = false;
                        this.cmdVideoSize.IsEnabled = false;
                    }
                    else
                    {
                        // Opens a Capture on the named filter only to read its VideoCaps. The size
                        // list is rebuilt as None plus the minimum and maximum frame sizes, and
                        // the slider range comes from the rounded minimum and maximum frame rates.
                        Capture cap = new Capture(VideoGetFilterByName(cmdVideoDevice.SelectedItem.ToString(), videoFilters.VideoInputDevices), null);
                        cmdVideoSize.Items.Clear();
                        cmdVideoSize.Items.Add("None");
                        this.slideFrame.Maximum = Math.Round(cap.VideoCaps.MaxFrameRate);
                        this.slideFrame.Minimum = Math.Round(cap.VideoCaps.MinFrameRate);
                        cmdVideoSize.Items.Add(cap.VideoCaps.MinFrameSize.Width + "x" + cap.VideoCaps.MinFrameSize.Height);
                        cmdVideoSize.Items.Add(cap.VideoCaps.MaxFrameSize.Width + "x" + cap.VideoCaps.MaxFrameSize.Height);
                        this.slideFrame.IsEnabled = true;
                        this.cmdVideoCompression.IsEnabled = true;
                        this.btmMasFrames.IsEnabled = true;
                        this.btmMenosFrames.IsEnabled = true;
                        this.cmdVideoSize.IsEnabled = true;
                    }

                }
                catch { }
            }
        }

        /// <summary>
        /// Returns the first filter in the collection whose Name equals the given name, and throws
        /// if none matches.
        /// </summary>
        private Filter VideoGetFilterByName(string name, FilterCollection collection)
        {
            foreach (Filter f in collection)
                if (f.Name == name)
                    return f;
            throw new Exception("Filter not found");
        }

        /// <summary>
        /// The device is written outside the try; a null selection is saved as "None". Any
        /// failure in the rest resets compression, frames and size to "None", "0", "None".
        /// </summary>
        private void VideoWriteConfigurations()
        {
            if (this.cmdVideoDevice.SelectedItem != null)
                area.ProgramSettings.Settings["VideoConfigurations/Video/Device"].Value = this.cmdVideoDevice.SelectedItem.ToString();
            else
                area.ProgramSettings.Settings["VideoConfigurations/Video/Device"].Value = "None";

            try
            {
                area.ProgramSettings.Settings["VideoConfigurations/Video/Compression"].Value = this.cmdVideoCompression.SelectedItem.ToString();
                area.ProgramSettings.Settings["VideoConfigurations/Video/Frames"].Value = this.slideFrame.Value.ToString();
                // Splitting on x gives the width at index 0 and the height at index 1, e.g.
                // 640x480 gives Height 480 and Width 640. The None entry has no index 1, so
                // choosing None takes the catch path.
                area.ProgramSettings.Settings["VideoConfigurations/Video/Height"].Value = cmdVideoSize.SelectedItem.ToString().Split('x')[1];
                area.ProgramSettings.Settings["VideoConfigurations/Video/Width"].Value = cmdVideoSize.SelectedItem.ToString().Split('x')[0];
            }
            catch
            {
                area.ProgramSettings.Settings["VideoConfigurations/Video/Compression"].Value = "None";
                area.ProgramSettings.Settings["VideoConfigurations/Video/Frames"].Value = "0";
                area.ProgramSettings.Settings["VideoConfigurations/Video/Height"].Value = "None";
                area.ProgramSettings.Settings["VideoConfigurations/Video/Width"].Value = "None";
            }
        }

        private void JoystickInitcializeSettings() 
        {
            // This DispatcherTimer constructor starts the timer, so it is stopped at once. It
            // ticks every 100 ms on this control's dispatcher at Background priority.
            this.timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), System.Windows.Threading.DispatcherPriority.Background, new EventHandler(Tick), this.Dispatcher);
            timer.Stop();
            // The handler is attached before the saved device is selected at the end of this
            // method. Restoring a saved device that is in the list therefore acquires it and
            // starts the preview during construction.
            cmbDevice.SelectionChanged += new SelectionChangedEventHandler(cmbJoyStick_SelectionChanged);
            joystickDevice = new Joystick();

            // The device names shown come from FindJoysticks.
            cmbDevice.ItemsSource = joystickDevice.FindJoysticks();
            
            this.cmbList.Add(cmdaddAilTrim);
            this.cmbList.Add(cmdaddElevTrim);
            this.cmbList.Add(cmdAileron);
            this.cmbList.Add(cmdElevator);
            this.cmbList.Add(cmdremAilTrim);
            this.cmbList.Add(cmdremElevTrim);
            this.cmbList.Add(cmdRuder);
            this.cmbList.Add(cmdThrottle);

            foreach(ComboBox t in this.cmbList)
            {
                // Every mapping box offers the JoystickButtons names; the saved name is selected
                // if it is one of them.
                t.ItemsSource = Enum.GetNames(typeof(JoystickButtons));
                t.SelectedItem = area.ProgramSettings.Settings["JoystickConfigurations/" + t.Tag.ToString()].Value;
            }
            cmbDevice.SelectedItem = area.ProgramSettings.Settings["JoystickConfigurations/" + cmbDevice.Tag.ToString()].Value;
           
        }

        /// <summary>
        /// Called every 100 ms on the UI thread while the preview runs. It refreshes the device
        /// state, shows seven axes as slider percentages and shows the first eight buttons as
        /// coloured ellipses.
        /// </summary>
        private void Tick(object o, EventArgs e)
        {
            joystickDevice.UpdateStatus();
            slX.Value = this.JoystickGetAxisPosition(joystickDevice.AxisA);
            slY.Value = this.JoystickGetAxisPosition(joystickDevice.AxisB);
            slZ.Value = this.JoystickGetAxisPosition(joystickDevice.AxisC);
            slRX.Value = this.JoystickGetAxisPosition(joystickDevice.AxisD);
            slRY.Value = this.JoystickGetAxisPosition(joystickDevice.AxisE);
            slRZ.Value = this.JoystickGetAxisPosition(joystickDevice.AxisF);
            slSlider.Value = this.JoystickGetAxisPosition(joystickDevice.Slider);

            this.JoystickChangeButtonState(btm1, joystickDevice.Buttons[0]);
            this.JoystickChangeButtonState(btm2, joystickDevice.Buttons[1]);
            this.JoystickChangeButtonState(btm3, joystickDevice.Buttons[2]);
            this.JoystickChangeButtonState(btm4, joystickDevice.Buttons[3]);
            this.JoystickChangeButtonState(btm5, joystickDevice.Buttons[4]);
            this.JoystickChangeButtonState(btm6, joystickDevice.Buttons[5]);
            this.JoystickChangeButtonState(btm7, joystickDevice.Buttons[6]);
            this.JoystickChangeButtonState(btm8, joystickDevice.Buttons[7]);
        }

        /// <summary>
        /// Polling is paused while the selected device is acquired, and restarted afterwards even
        /// when the selection is null.
        /// </summary>
        private void cmbJoyStick_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            timer.Stop();
            if (cmbDevice.SelectedItem != null)
            {
              
                joystickDevice.AcquireJoystick(cmbDevice.SelectedItem as string);                
            }
            timer.Start();
        }

        /// <summary>
        /// A pressed button gets the Pressed_True brush from this control's resources, otherwise
        /// Pressed_False.
        /// </summary>
        private void JoystickChangeButtonState(Ellipse e, bool state)
        {
            if (state)
            {
                (e).Fill = this.Resources["Pressed_True"] as System.Windows.Media.Brush;
            }
            else
            {
                (e).Fill = this.Resources["Pressed_False"] as System.Windows.Media.Brush;
            }
        }

        /// <summary>
        /// Scales a raw axis reading to a percentage of 66000, e.g. 33000 gives 50 and 65535 gives
        /// about 99.3.
        /// </summary>
        private double JoystickGetAxisPosition(int value)
        {
            double interval = 66000;
            return (value / interval) * 100;
        }

        /// <summary>
        /// Writes each mapping box and the device box under JoystickConfigurations/ plus its Tag; a
        /// box with no selection is saved as None.
        /// </summary>
        private void JoystickWriteConfigurations()
        {
            foreach (ComboBox t in cmbList)
            {
                if (t.SelectedItem != null)
                    area.ProgramSettings.Settings["JoystickConfigurations/" + t.Tag.ToString()].Value = t.SelectedItem.ToString();
                else
                    area.ProgramSettings.Settings["JoystickConfigurations/" + t.Tag.ToString()].Value = "None";
                
            }

            if (cmbDevice.SelectedItem != null)
                area.ProgramSettings.Settings["JoystickConfigurations/" + cmbDevice.Tag.ToString()].Value = cmbDevice.SelectedItem.ToString();
            else
                area.ProgramSettings.Settings["JoystickConfigurations/" + cmbDevice.Tag.ToString()].Value = "None";
        }
    }
}
