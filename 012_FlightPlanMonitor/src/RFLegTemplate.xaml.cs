/*
 * Shows one RFLeg's identifiers, turn direction, center and radius in editable fields, and turns
 * the user's edits into an XML update fragment for that leg. A text or selection change, a change
 * reported by the embedded destination control, or a center picked by clicking the map each call
 * GetUpdateString. They then raise NewUpdate with the leg id as sender and the fragment in a
 * LegEventArg. The fragment contains center and direction only when they differ from the leg, plus
 * whatever the destination control adds.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FlightPlanMonitor
{
    /// <summary>
    /// Interaction logic for RLegTemplate.xaml
    /// </summary>
    public partial class RFLegTemplate : UserControl, LegTemplate
    {

        /// <summary>
        /// The leg being edited; its values are the baseline that edits are compared with.
        /// </summary>
        private FlightPlan.RFLeg leg;

        public event EventHandler NewUpdate;

        public RFLegTemplate(FlightPlan.RFLeg leg)
        {
            InitializeComponent();
            // Handlers are attached before the fields are filled, so the assignments below already
            // run Content_Change. That raises nothing, because NewUpdate cannot have subscribers
            // yet.
            SetEvents();
            this.leg = leg;
            destination.NewUpdate += new EventHandler(destination_NewUpdate);
            destination.CurrentLeg = leg;
            lblId.Content = leg.id;
            lblType.Content = leg.GetType();
            if (leg.next != null)
                lblNext.Content = leg.next.id;
            if (leg.parent != null)
                lblParent.Content = leg.parent.id;
            if (leg.prev != null)
                lblPrev.Content = leg.prev.id;

            cmbDirection.Items.Add(FlightPlan.Leg.TurnDir.Right);
            cmbDirection.Items.Add(FlightPlan.Leg.TurnDir.Left);

            cmbDirection.SelectedItem = leg.direction;
            txtLatCenter.Text = leg.clatitude.AsDouble().ToString();
            txtLongCenter.Text = leg.clongitude.AsDouble().ToString();
            txtRadius.Text = leg.radius.ToString();
        }

        void destination_NewUpdate(object sender, EventArgs e)
        {
            if (NewUpdate != null)
                NewUpdate(this.leg.id, new LegEventArg() { update = GetUpdateString() });
        }

        public string GetUpdateString()
        {
            // The leg's center, formatted the same way as the text fields, so an untouched field
            // compares equal. Editing the first field to 41.5 adds "<center>41.5 x</center>",
            // where x is the second field's value.
            double longitudeLeg = leg.clatitude.AsDouble();
            double latitudeLeg = leg.clongitude.AsDouble();

            string update = "<leg targetId=\"" + leg.id + "\" xsi:type=\"fp:RFLeg\">\n";

            try
            {
                if ((txtLatCenter.Text != longitudeLeg.ToString() || 
                    txtLongCenter.Text != latitudeLeg.ToString()) && txtLatCenter.Text != string.Empty
                    && txtLongCenter.Text != string.Empty)
                    update += "\t<center>" + Convert.ToDouble(txtLatCenter.Text).ToString() + " " + Convert.ToDouble(txtLongCenter.Text).ToString() + "</center>\n";

                // SelectedItem is null when nothing is selected; ToString then throws, and the
                // catch handles it.
                if (leg.direction.ToString() != cmbDirection.SelectedItem.ToString())
                    update += "\t<direction>" + cmbDirection.SelectedItem.ToString()  + "</direction>\n";

                update += destination.GetDestinationUpdate();


            }
            catch
            {
                // Any failure, such as text that does not parse as a number, yields an empty leg
                // element instead of an exception.
                update = "<leg targetId=\"" + leg.id + "\" xsi:type=\"fp:RFLeg\">\n" + "</leg>\n";
                return update;
            }
            // When nothing was appended after the opening tag, the result is an empty string, so
            // an unchanged leg produces no update.
            if (update == "<leg targetId=\"" + leg.id + "\" xsi:type=\"fp:RFLeg\">\n")
                return String.Empty;
            else
            {
                update += "</leg>\n";
                return update;
            }
        }

        public string LegID
        {
            get
            {
                return leg.id;
            }
        }

        public string StageID
        {
            // Returns the leg id, the same value as LegID.
            get { return leg.id; }
        }

        private void SetEvents()
        {
            txtLatCenter.TextChanged += new TextChangedEventHandler(Content_Change);
            txtLongCenter.TextChanged += new TextChangedEventHandler(Content_Change);
            txtRadius.TextChanged += new TextChangedEventHandler(Content_Change);
            cmbDirection.SelectionChanged += new SelectionChangedEventHandler(Content_Change);
        }

        private void Content_Change(object sender, EventArgs e)
        {
            string update = string.Empty;
            try
            {
                update = GetUpdateString();
            }
            catch
            {
                // A failure while building the update silently drops this change.
                return;
            }
            if (NewUpdate != null)
                NewUpdate(this.leg.id, new LegEventArg() { update = update });
        }

        private void btmGetPosition_Click(object sender, RoutedEventArgs e)
        {
            // Subscribes for one map click; the handler unsubscribes itself first, so each button
            // press captures a single click.
            ExchangeArea.getInstance().FPMoMapScreen.uCmapControl.MapMouseDown += new EventHandler(uCmapControl_MapMouseDown);
        }

        void uCmapControl_MapMouseDown(object sender, EventArgs e)
        {
            // Removal works with a new delegate because delegates for the same method and target
            // compare equal.
            ExchangeArea.getInstance().FPMoMapScreen.uCmapControl.MapMouseDown -= new EventHandler(uCmapControl_MapMouseDown);
            this.txtLatCenter.Text = (( IcarusControls.WPF.MapControl.MapMouseDownEventArgs)e).latitude.ToString();
            this.txtLongCenter.Text = (( IcarusControls.WPF.MapControl.MapMouseDownEventArgs)e).longitude.ToString();
            // Setting each text field has already run Content_Change; this call runs it once more
            // with both coordinates in place.
            Content_Change(sender, e);
        }
    }
}
