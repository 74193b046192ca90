using System;
using System.Windows;
using System.Windows.Controls;
using FlightPlan;

namespace FlightPlanMonitor
{
    /// <summary>
    /// Interaction logic for IFLegTemplate.xaml
    /// </summary>
    public partial class IFLegTemplate : UserControl, LegTemplate
    {
        private IFLeg leg;

        public event EventHandler NewUpdate;

        public IFLegTemplate(IFLeg leg)
        {
            this.InitializeComponent();
            this.leg = leg;
            // Subscribe before assigning CurrentLeg so that changes raised while the fields are
            // filled are forwarded too.
            this.destination.NewUpdate+=new EventHandler(destination_NewUpdate);
            this.destination.CurrentLeg = leg;
 
            this.lblId.Content = this.leg.id;
            this.lblType.Content = leg.GetType();

            if (this.leg.next != null)
                this.lblNext.Content = this.leg.next.id;
            if (this.leg.parent != null)
                this.lblParent.Content = this.leg.parent.id;
            if (this.leg.prev != null)
                this.lblPrev.Content = this.leg.prev.id;
        }

        /// <summary>
        /// Replaces the destination's empty event argument with the full leg fragment built by
        /// GetUpdateString.
        /// </summary>
        void destination_NewUpdate(object sender, EventArgs e)
        {
            if(NewUpdate!=null)
                NewUpdate(this.leg.id,new LegEventArg() { update = this.GetUpdateString() });
        }

        /// <summary>
        /// Wraps the destination fragment in a &lt;leg&gt; element targeting this leg id, typed as
        /// fp:IFLeg. It returns an empty string when the destination has nothing to send, so no
        /// empty &lt;leg&gt; is produced.
        /// </summary>
        public String GetUpdateString()
        {
            String result = "<leg targetId=\"" + this.leg.id + "\" xsi:type=\"fp:IFLeg\">\n";

            String destination = this.destination.GetDestinationUpdate();

            if (destination == String.Empty)
                return String.Empty;

            result += destination;

            result += "</leg>\n";

            return result;
        }

        public String LegID 
        {
            get
            {
                return this.leg.id;
            }
        }

        /// <summary>
        /// Returns the leg id, the same value as LegID.
        /// </summary>
        public String StageID
        {
            get
            {
                return this.leg.id;
            }
        }
    }
}
