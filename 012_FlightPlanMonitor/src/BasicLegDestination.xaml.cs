/*
 * Edits one leg's destination inside a tree item. LoadData fills the fix combo box, the
 * coordinate, altitude and speed boxes and the fly-by/fly-over radios from the leg, and
 * GetDestinationUpdate turns the edited values into a <dest> XML fragment, or an empty string when
 * nothing is to be sent. Each edit raises NewUpdate so the owner can rebuild its update string.
 * CurrentLeg must be set before any change event fires, because the handlers read the leg.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FlightPlan;
using IcarusControls.WPF;

namespace FlightPlanMonitor
{
    /// <summary>
    /// Interaction logic for BasicLegDestination.xaml
    /// </summary>
    public partial class BasicLegDestination : TreeViewItem
    {
        /// <summary>
        /// Raised with the leg id string as sender, not the control, and a new LegEventArg.
        /// </summary>
        public event EventHandler NewUpdate;
        private Leg leg;
        private String destinationUpdate;

        public BasicLegDestination()
        {
            this.InitializeComponent();
            this.SetEvents();
        }

        /// <summary>
        /// Setting the leg reloads every control, and those writes fire the change handlers, so
        /// NewUpdate is raised during loading too.
        /// </summary>
        public Leg CurrentLeg
        {
            set
            {
                this.leg = value;
                this.LoadData();
            }
            get
            {
                return this.leg;
            }
        }

        /// <summary>
        /// Picks one of four cases from the selected fix and the stored destination. Differences
        /// are found by comparing text box strings with ToString of stored values, so "10.0" typed
        /// over a stored 10 counts as a change. The fly test is equality because flyBy and fly-over
        /// are opposites: stored flyBy true with fly-over checked gives true == true, so the mode
        /// changed.
        /// </summary>
        public String GetDestinationUpdate()
        {
            String result = String.Empty;
            String selectedFix = (String)cmbFixLegs.SelectedItem;

            // "None" is the placeholder item that LoadData adds for destinations without a named
            // fix.
            if (selectedFix == "None")
                selectedFix = String.Empty;

            if (selectedFix == String.Empty)//means that it has no a named fix
            {

                if (this.leg.destination.latitude.AsDouble().ToString() != this.txtDestLatitude.Text ||
                        this.leg.destination.longitude.AsDouble().ToString() != this.txtDestLongitude.Text ||
                        this.leg.destination.speed.ToString() != this.txtDestSpeed.Text ||
                        this.leg.destination.altitude.ToString() != this.txtDestAltitude.Text ||
                        this.leg.destination.flyBy == this.rbFlyOver.IsChecked.Value)
                {
                    try
                    {
                        result += "\t<dest>\n\t\t<coordinates>";

                        result += Convert.ToDouble("" + this.txtDestLatitude.Text) + " " + Convert.ToDouble("" + this.txtDestLongitude.Text) + "</coordinates>\n";

                        result += "\t\t<altitude>" + Convert.ToDouble("" + this.txtDestAltitude.Text) + "</altitude>\n";
                        result += "\t\t<speed>" + Convert.ToDouble("" + this.txtDestSpeed.Text) + "</speed>\n";
                        result += "\t\t<fly-over>" + this.rbFlyOver.IsChecked.Value.ToString().ToLower() + "</fly-over>\n";
                        result += "\t</dest>\n";

                    }
                    catch (FormatException)
                    {
                        // A single unparsable field drops the whole fragment rather than sending
                        // part of it.
                        result = String.Empty;
                    }
                }

            }
            else if (this.leg.destination.isNamed == false && selectedFix != String.Empty)
            {
                // The leg had plain coordinates and a fix is now chosen, so this sends without
                // checking whether altitude or speed changed.
                try
                {
                    result += "\t<dest>\n\t\t<fix>";
                    result += selectedFix + "</fix>\n";
                    result += "\t\t<altitude>" + Convert.ToDouble("" + this.txtDestAltitude.Text) + "</altitude>\n";
                    result += "\t\t<speed>" + Convert.ToDouble("" + this.txtDestSpeed.Text) + "</speed>\n";
                    result += "\t\t<fly-over>" + this.rbFlyOver.IsChecked.Value.ToString().ToLower() + "</fly-over>\n";
                    result += "\t</dest>\n";
                }
                catch (FormatException)
                {
                    result = String.Empty;
                }
            }
            else if (this.leg.destination.isNamed && (this.leg.destination.fix.Id != selectedFix ||
                    this.leg.destination.altitude.ToString() != this.txtDestAltitude.Text ||
                    this.leg.destination.speed.ToString() != this.txtDestSpeed.Text ||
                    this.leg.destination.flyBy == this.rbFlyOver.IsChecked.Value))
            {
                // The named fix was kept or swapped; this is sent only when the fix id, altitude,
                // speed or fly mode differs.
                try
                {
                    result += "\t<dest>\n\t\t<fix>";
                    result += selectedFix + "</fix>\n";
                    result += "\t\t<altitude>" + Convert.ToDouble("" + this.txtDestAltitude.Text) + "</altitude>\n";
                    result += "\t\t<speed>" + Convert.ToDouble("" + this.txtDestSpeed.Text) + "</speed>\n";
                    result += "\t\t<fly-over>" + this.rbFlyOver.IsChecked.Value.ToString().ToLower() + "</fly-over>\n";
                    result += "\t</dest>\n";
                }
                catch (FormatException)
                {
                    result = String.Empty;
                }
            }
            else
            {
                // Nothing differs from the stored destination, so the caller gets no fragment.
                result = String.Empty;
            }

            return result;
        }

        public void LoadData()
        {
            // The selection handler is attached here, after SetEvents attached Content_Change, so
            // on a selection NewUpdate fires before the coordinates are refreshed.
            this.cmbFixLegs.SelectionChanged += new SelectionChangedEventHandler(cmbFixLegs_SelectionChanged);
            this.cmbFixLegs.Items.Add("None");

            foreach (Fix fix in this.leg.FlightPlan.Fixes)
            {
                this.cmbFixLegs.Items.Add(fix.Id);//Adding all the fixes
            }

            Double lat, lon;

            // A named destination shows its fix's coordinates rather than its own latitude and
            // longitude fields.
            if(this.leg.destination.isNamed)
            {
                lat = this.leg.destination.fix.Lat.AsDouble();
                lon = this.leg.destination.fix.Lon.AsDouble();
                this.cmbFixLegs.SelectedItem = this.leg.destination.fix.Id;
            }
            else
            {
                lat = this.leg.destination.latitude.AsDouble();
                lon = this.leg.destination.longitude.AsDouble();
                this.cmbFixLegs.SelectedItem = "None";
            }

            this.txtDestAltitude.Text = "" + this.leg.destination.altitude.ToString();
            this.txtDestLatitude.Text = "" + lat.ToString();
            this.txtDestLongitude.Text = "" + lon.ToString();
            this.txtDestSpeed.Text = "" + this.leg.destination.speed.ToString();

            if(this.leg.destination.flyBy)
            {
                this.rbFlyBy.IsChecked = true;
                this.rbFlyOver.IsChecked = false;
            }
            else
            {
                this.rbFlyBy.IsChecked = false;
                this.rbFlyOver.IsChecked = true;
            }
        }

        /// <summary>
        /// Choosing "None" clears altitude and coordinates but keeps speed; until they are typed
        /// again GetDestinationUpdate hits FormatException and returns empty. Choosing a fix copies
        /// that fix's coordinates and leaves altitude unchanged.
        /// </summary>
        void cmbFixLegs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if((String)this.cmbFixLegs.SelectedItem == "None")
            {
                this.txtDestAltitude.Text = String.Empty;
                this.txtDestLatitude.Text = String.Empty;
                this.txtDestLongitude.Text = String.Empty;
            }
            else
            {
                Double lat, lon;
                
                // If no fix id matches the selection, the coordinate boxes keep their old text.
                foreach(Fix fix in this.leg.FlightPlan.Fixes)
                {
                    if(fix.Id == (String)this.cmbFixLegs.SelectedItem)
                    {
                        lat = fix.Lat.AsDouble();
                        lon = fix.Lon.AsDouble();
                        this.txtDestLatitude.Text = lat.ToString();
                        this.txtDestLongitude.Text = lon.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Every editable control routes to one handler, so any edit produces a NewUpdate.
        /// </summary>
        private void SetEvents()
        {
            this.txtDestAltitude.TextChanged += new TextChangedEventHandler(Content_Change);
            this.txtDestLatitude.TextChanged += new TextChangedEventHandler(Content_Change);
            this.txtDestLongitude.TextChanged += new TextChangedEventHandler(Content_Change);
            this.txtDestSpeed.TextChanged += new TextChangedEventHandler(Content_Change);
            this.rbFlyBy.Checked += new RoutedEventHandler(Content_Change);
            this.rbFlyOver.Checked += new RoutedEventHandler(Content_Change);
            this.cmbFixLegs.SelectionChanged += new SelectionChangedEventHandler(Content_Change);
        }
        private void Content_Change(object sender, EventArgs e)
        {
            if (NewUpdate != null)
                NewUpdate(this.leg.id,new LegEventArg());
        }

        private void btmGetPosition_Click(object sender, RoutedEventArgs e)
        {
            // Subscribes to the shared map control for one click; the handler removes itself.
            ExchangeArea.getInstance().FPMoMapScreen.uCmapControl.MapMouseDown += new EventHandler(uCmapControl_MapMouseDown);
        }

        void uCmapControl_MapMouseDown(object sender, EventArgs e)
        {
            // Unsubscribing first means only the first map click after the button press is used.
            ExchangeArea.getInstance().FPMoMapScreen.uCmapControl.MapMouseDown-=new EventHandler(uCmapControl_MapMouseDown);
            
            this.txtDestLatitude.Text = ((IcarusControls.WPF.MapControl.MapMouseDownEventArgs)e).latitude.ToString();
            this.txtDestLongitude.Text = ((IcarusControls.WPF.MapControl.MapMouseDownEventArgs)e).longitude.ToString();

            // Writing the boxes already raised NewUpdate through TextChanged, so this call raises
            // it once more.
            Content_Change(sender, e);
        }


    }
}
