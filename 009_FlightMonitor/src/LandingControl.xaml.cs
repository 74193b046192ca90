/*
 * Landing panel that lets the operator send new altitude, bearing and speed values, switch VAS
 * state with state buttons, and view a map. Edited values go through a two-click confirmation on
 * the send button and are converted to metres, radians and metres per second before being
 * published to the shared ExchangeArea. The state buttons are refreshed only when OnVasStateChange
 * is called, and their own clicks are only relayed outward through ChangeCurrentVasState, so state
 * changes come from and go to whoever holds this control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IcarusControls.WPF;
using IcarusControls.WPF.MapControl;
using VirtualAutopilotInterface;
using USAL;

namespace FlightMonitor
{
    /// <summary>
    /// Interaction logic for LandingControl.xaml
    /// </summary>
    public partial class LandingControl : UserControl
    {
        ExchangeArea area;
        /// <summary>
        /// Stays firmware_disconnect until the first OnVasStateChange call, so the initial button
        /// refresh is based on that state.
        /// </summary>
        VasStateType actualState = VasStateType.firmware_disconnect;
        /// <summary>
        /// All state buttons, filled by LoadButtons and used for handler wiring and refresh.
        /// </summary>
        List<VasStateButton> vasbtm;
        UcMapControl mapControl;
        public LandingControl()
        {
            InitializeComponent();
            InitializeComponent();
            // Whichever of the three fields gets focus becomes the on-screen keypad's target.
            txtAltitude.GotFocus += new RoutedEventHandler(txt_GotFocus);
            txtBearing.GotFocus += new RoutedEventHandler(txt_GotFocus);
            txtSpeed.GotFocus += new RoutedEventHandler(txt_GotFocus);
            btmSend.Click += new RoutedEventHandler(btmSend_Click);
            btmCancel.Click += new RoutedEventHandler(btmCancel_Click);
            area = ExchangeArea.GetInstance();
            // The three variables are registered here, before btmSend_Click can publish them.
            area.SubscriveVariable(VariableList.newUavAltitude);
            area.SubscriveVariable(VariableList.newUavBearing);
            area.SubscriveVariable(VariableList.newUavSpeed);
            vasbtm = new List<VasStateButton>();
            // LoadButtons must fill vasbtm before this loop; otherwise no button would be wired to
            // the relay or refreshed.
            LoadButtons();
            foreach (VasStateButton button in vasbtm)
                button.ChangeCurrentVasState += new EventHandler(OnChangeCurrentVasSate);
            RefreshButtons();
            mapControl = new UcMapControl();
            // The map shown is uCmapControl, loaded with Google hybrid tiles through BruTile.
            uCmapControl.LoadMap(TileSourceFactory.GetGoogleTileSource(BruTile.Web.GoogleMapType.GoogleHybrid));
        }

        /// <summary>
        /// Cancels a pending confirmation by resetting the label; nothing is published.
        /// </summary>
        private void btmCancel_Click(object sender, RoutedEventArgs e)
        {
            btmSend.Content = "Send";
        }

        /// <summary>
        /// Two-step send: the first click only changes the label to "OK?", the second publishes and
        /// resets it to "Send". Any other label content makes the click do nothing.
        /// </summary>
        private void btmSend_Click(object sender, RoutedEventArgs e)
        {
            if (btmSend.Content.ToString() == "Send")
            {
                btmSend.Content = "OK?";
            }
            else if (btmSend.Content.ToString() == "OK?")
            {
                // The label is reset before validation, so a rejected send needs two new clicks as
                // well.
                btmSend.Content = "Send";
                double value;
                // All checked fields are validated before anything is published, so one bad value
                // (e.g. altitude "12a") also blocks the bearing and speed updates. Unchecked
                // fields are not parsed at all.
                if ((cbAltitude.IsChecked == true && !double.TryParse(txtAltitude.Text, out value))
                    || (cbBearing.IsChecked == true && !double.TryParse(txtBearing.Text, out value))
                    || (cbSpeed.IsChecked == true && !double.TryParse(txtSpeed.Text, out value)))
                {
                    IcarusControls.WPF.LogTerminal.NewMessage("Invalid value, nothing sent");
                    return;
                }
                if (cbAltitude.IsChecked == true)
                {
                    area.PublishVariable(VariableList.newUavAltitude, (USAL.Altitude)new Altitude((float)(Convert.ToDouble(txtAltitude.Text) / 3.28083990)));                    
                    // The log shows the entered value in feet, rounded to two decimals, not the
                    // converted one.
                    IcarusControls.WPF.LogTerminal.NewMessage("Update UAV altitude: " + Math.Round(Convert.ToDouble(txtAltitude.Text),2).ToString());
                }
                if (cbBearing.IsChecked == true)
                {
                    // Degrees to radians: 90 becomes about 1.5708.
                    area.PublishVariable(VariableList.newUavBearing, (USAL.Bearing)new Bearing((float)(Convert.ToDouble(txtBearing.Text) * Math.PI / 180)));
                    IcarusControls.WPF.LogTerminal.NewMessage("Update UAV bearing: " + Math.Round(Convert.ToDouble(txtBearing.Text), 2).ToString());
                }
                if (cbSpeed.IsChecked == true)
                {
                    // Knots to metres per second: 100 kn times 0.51444431 is about 51.44 m/s; only
                    // True_speed is set.
                    area.PublishVariable(VariableList.newUavSpeed, (USAL.Speed)new Speed { True_speed = (float)(Convert.ToDouble(txtSpeed.Text) * 0.51444431010 ) });
                    IcarusControls.WPF.LogTerminal.NewMessage("Update UAV speed: " + Math.Round(Convert.ToDouble(txtSpeed.Text), 2).ToString());
                }
            }
        }

        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            // sender is one of the three text boxes wired in the constructor, so the cast yields
            // that box.
            keyPad.Currenttxt = sender as TextBox;
        }

        /// <summary>
        /// Each button decides its own look from the current state; called after loading and after
        /// every state change.
        /// </summary>
        public void RefreshButtons()
        {
            foreach (VasStateButton button in vasbtm)
                button.Refresh(actualState);
        }

        /// <summary>
        /// e must be a VasStateArgs; any other EventArgs leaves vasStatus null and the next line
        /// throws.
        /// </summary>
        public void OnVasStateChange(object obj, EventArgs e)
        {
            VasStateArgs vasStatus;
            vasStatus = e as VasStateArgs;
            actualState = vasStatus.vasState;
            RefreshButtons();
        }

        /// <summary>
        /// Raised with the clicked button as sender whenever any state button raises
        /// ChangeCurrentVasState.
        /// </summary>
        public event EventHandler ChangeCurrentVasState;

        
        //Initialize all the buttons
        public void LoadButtons()
        {          
            // Adding Waypoint navigation button
            this.vasbtm.Add(btmWaypointNavigation);
            // Each button gets its own VasState and a PrevVasState list; the order of vasbtm only
            // sets the wiring and refresh order.
            btmWaypointNavigation.VasState = VasStateType.waypoint_navigation;
            this.btmWaypointNavigation.PrevVasState.Add(VasStateType.brake_land_aproach);
            this.btmWaypointNavigation.PrevVasState.Add(VasStateType.brake_landed);
            this.btmWaypointNavigation.PrevVasState.Add(VasStateType.brake_take_off);
            this.btmWaypointNavigation.PrevVasState.Add(VasStateType.combat_directed);
            this.btmWaypointNavigation.PrevVasState.Add(VasStateType.combat_manual);
            this.btmWaypointNavigation.PrevVasState.Add(VasStateType.combat_auto);
            this.btmWaypointNavigation.PrevVasState.Add(VasStateType.take_off);
            
            this.vasbtm.Add(btmDirected);
            this.btmDirected.VasState = VasStateType.combat_directed;
            this.btmDirected.PrevVasState.Add(VasStateType.brake_land_aproach);
            this.btmDirected.PrevVasState.Add(VasStateType.brake_landed);
            this.btmDirected.PrevVasState.Add(VasStateType.brake_take_off);
            this.btmDirected.PrevVasState.Add(VasStateType.waypoint_navigation);
            this.btmDirected.PrevVasState.Add(VasStateType.combat_manual);
            this.btmDirected.PrevVasState.Add(VasStateType.combat_auto);
            this.btmDirected.PrevVasState.Add(VasStateType.take_off);
            
            //LandAproach Button
            this.vasbtm.Add(btmAproach);
            this.btmAproach.VasState = VasStateType.land_aproach;
            this.btmAproach.PrevVasState.Add(VasStateType.waypoint_navigation);
            this.btmAproach.PrevVasState.Add(VasStateType.combat_directed);
            this.btmAproach.PrevVasState.Add(VasStateType.combat_auto);
            this.btmAproach.PrevVasState.Add(VasStateType.combat_manual);
            this.btmAproach.PrevVasState.Add(VasStateType.land_abort);

            // Auto Land Button
            this.vasbtm.Add(btmAutoland);
            this.btmAutoland.VasState = VasStateType.land_auto;
            // Auto and manual landing both list only land_aproach, while the abort button lists
            // both landing modes.
            this.btmAutoland.PrevVasState.Add(VasStateType.land_aproach);
            
            // Land Abort Button
            this.vasbtm.Add(btmLandAbort);
            this.btmLandAbort.VasState = VasStateType.land_abort;
            this.btmLandAbort.PrevVasState.Add(VasStateType.land_auto);
            this.btmLandAbort.PrevVasState.Add(VasStateType.land_manual);

            //Manual land button
            this.vasbtm.Add(btmManualLand);
            btmManualLand.VasState = VasStateType.land_manual;
            this.btmManualLand.PrevVasState.Add(VasStateType.land_aproach);

            //Manual button
            this.vasbtm.Add(btmManual);
            // The manual button gets no PrevVasState entries, unlike every other button here.
            btmManual.VasState = VasStateType.manual;
        }
        /// <summary>
        /// Relays a button's event with the original sender and args; without subscribers it does
        /// nothing.
        /// </summary>
        private void OnChangeCurrentVasSate(object obj, EventArgs e)
        {
            if (ChangeCurrentVasState != null)
                ChangeCurrentVasState(obj, e);
        }

        public void SetNewRunWay(Runway rw)
        {
            
        }
    }
}
