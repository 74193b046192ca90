/*
 * Shows one basic-scan leg in editable form and turns the user's edits into an XML leg fragment
 * for a flight-plan update. The constructor fills the labels and the angle and distance boxes from
 * the leg, and hooks the destination child control. Any text change in those boxes, or an update
 * from the destination control, rebuilds the fragment. It then raises NewUpdate with the leg id as
 * sender and the fragment in a LegEventArg.
 */
using System;
using System.Windows.Controls;
using FlightPlan;

namespace FlightPlanMonitor
{
    /// <summary>
    /// Interaction logic for BasicScanTemplate.xaml
    /// </summary>
    public partial class BasicScanTemplate : UserControl,LegTemplate
    {
        private FlightPlan.BasicScan leg;
        public event EventHandler NewUpdate;
        public BasicScanTemplate(FlightPlan.BasicScan leg)
        {
            InitializeComponent();
            // The handlers are attached before the boxes are filled below, so setting their Text
            // runs Content_Change during construction. Nothing can have subscribed to NewUpdate
            // yet, so no event is raised then.
            SetEvents();
            this.leg = leg;


            destination.NewUpdate += new EventHandler(destination_NewUpdate);
            destination.CurrentLeg = leg;

            lblId.Content = leg.id;
            lblType.Content = leg.GetType();
            
            if(leg.next !=null)
                lblNext.Content = leg.next.id;

            if (leg.parent != null)
                lblParent.Content = leg.parent.id;

            if (leg.prev != null)
                lblPrev.Content = leg.prev.id;

            cmbDirection.Items.Add(Leg.TurnDir.Right);
            cmbDirection.Items.Add(Leg.TurnDir.Left);
            // The leg's direction is shown as selected only when it equals one of the two values
            // added just above.
            cmbDirection.SelectedItem = leg.turndirection;

            txtAngle.Text = leg.angle.ToString();
            txtDistance2.Text = leg.dim2.ToString();
            txtDistance1.Text = leg.dim1.ToString();
           
        }

        /// <summary>
        /// Destination changes are sent as the whole leg fragment, so listeners also get any
        /// pending dim1, dim2 or angle edits with them.
        /// </summary>
        private void destination_NewUpdate(object sender, EventArgs e)
        {
            if (NewUpdate != null)
                NewUpdate.Invoke(leg.id, new LegEventArg() { update = this.GetUpdateString() });
        }

//---------------------------------------------------
//         Events LegTemplate
//---------------------------------------------------

        public string GetUpdateString()
        {
            try
            {
                // Only boxes whose text is non-empty and differs from the leg's current value are
                // written. For example, with dim1 = 10, the text "12" adds <dim1>12</dim1>, while
                // "10" or "" adds nothing.
                string ret = "<leg targetId=\"" + this.leg.id + "\" xsi:type=\"fp:BasicScanLeg\">\n";

                if (this.txtDistance1.Text != this.leg.dim1.ToString() && this.txtDistance1.Text != string.Empty)
                   ret += "\t<dim1>" + Convert.ToDouble(this.txtDistance1.Text) + "</dim1>\n";

                if (this.txtDistance2.Text != this.leg.dim2.ToString() && this.txtDistance2.Text != string.Empty)
                    ret += "\t<dim2>" + Convert.ToDouble(this.txtDistance2.Text) + "</dim2>\n";

                if (this.leg.angle.ToString() != this.txtAngle.Text && this.txtAngle.Text != string.Empty)
                    ret += "\t<angle>" + Convert.ToDouble(this.txtAngle.Text) + "</angle>\n";



                try
                {
                    ret += this.destination.GetDestinationUpdate();
                }
                catch 
                {
                    // A failing destination still yields an empty but closed leg element, not
                    // string.Empty.
                    return "<leg targetId=\"" + this.leg.id + "\" xsi:type=\"fp:BasicScanLeg\">\n</leg>\n";
                }

                // When nothing was appended, the result is string.Empty, so callers can tell that
                // there is no change for this leg.
                if (ret == "<leg targetId=\"" + this.leg.id + "\" xsi:type=\"fp:BasicScanLeg\">\n")
                    return String.Empty;

                ret += "</leg>\n";
                return ret;
                

            }
            catch
            {
                return string.Empty;
            }
            
        }

        public string LegID
        {
            get { return this.leg.id; }
        }

        public string StageID
        {
            get { return this.leg.id; }
        }


        /// <summary>
        /// Setea todos los eventos necesarios della clase, todas las modificaciones delos datos mostrados
        /// </summary>
        private void SetEvents()
        {
            txtAngle.TextChanged += new TextChangedEventHandler(Content_Change);
            txtDistance1.TextChanged += new TextChangedEventHandler(Content_Change);
            txtDistance2.TextChanged += new TextChangedEventHandler(Content_Change);
        }

        /// <summary>
        /// The update string is built here and again for the event. The second result is the one
        /// that is sent.
        /// </summary>
        private void Content_Change(object sender, EventArgs e)
        {
            try
            {
                string update = this.GetUpdateString();
            }
            catch 
            {
                return;
            }
            if (NewUpdate != null)
                NewUpdate.Invoke(leg.id, new LegEventArg() { update = this.GetUpdateString() });
        }
    }
}
