/*
 * Shows a TF leg's id, type and neighbour ids, and forwards edits from its destination control as
 * NewUpdate events carrying an XML leg fragment built by GetUpdateString.
 */
namespace FlightPlanMonitor {
    using System;
    using FlightPlan;

    /// <summary>
    /// Lógica de interacción para TFLegTemplate.xaml
    /// </summary>
    public partial class TFLegTemplate : System.Windows.Controls.UserControl, LegTemplate {

        private TFLeg leg;

        public TFLegTemplate(TFLeg leg) {
            InitializeComponent();
            this.leg=leg;
            destination.NewUpdate+=new EventHandler(destination_NewUpdate);
            destination.CurrentLeg=leg;
            lblId.Content=leg.id;
            lblType.Content=leg.GetType();
            // Neighbours are optional; a null one leaves its label empty.
            if (leg.next!=null) lblNext.Content=leg.next.id;
            if (leg.parent!=null) lblParent.Content=leg.parent.id;
            if (leg.prev!=null) lblPrev.Content=leg.prev.id;
        }

        private void destination_NewUpdate(object sender,EventArgs e) {
            // The sender is the leg id string, not this control.
            if (NewUpdate!=null) NewUpdate(leg.id,new LegEventArg() { update=GetUpdateString() });
        }

        public event EventHandler NewUpdate;

        /// <summary>
        /// Wraps the destination fragment in a leg element, and an empty fragment yields an empty
        /// string rather than an empty element. For leg L1 and fragment F, the result is the
        /// opening leg tag with targetId L1, then F, then the closing tag.
        /// </summary>
        public string GetUpdateString() {
            string upd="<leg targetId=\""+leg.id+"\" xsi:type=\"fp:TFLeg\">\n";
            string temp=destination.GetDestinationUpdate();
            if (temp==string.Empty)
                return string.Empty;
            else {
                upd+=temp;
                upd+="</leg>\n";
                return upd;
            }
        }


        public string LegID {
            get { return leg.id; }
        }

        public string StageID {
            get { return leg.id; }
        }
    }
}
