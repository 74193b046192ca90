/*
 * Shows one DF leg's id, type and neighbouring legs, and turns edits in its destination control
 * into an XML leg update raised through NewUpdate. The destination control notifies this class,
 * which wraps that control's fragment in a leg element and passes it on with the leg id as the
 * event sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;





namespace FlightPlanMonitor
{
	/// <summary>
	/// Interaction logic for DFLegTemplate.xaml
	/// </summary>
	public partial class DFLegTemplate : UserControl,LegTemplate
	{
		FlightPlan.DFLeg leg;
		public event System.EventHandler NewUpdate;
		public DFLegTemplate(FlightPlan.DFLeg leg)
		{
			this.InitializeComponent();
			this.leg=leg;
			this.destination.NewUpdate+=new EventHandler(destination_NewUpdate);
			this.destination.CurrentLeg=this.leg;
			this.lblId.Content=leg.id;
			this.lblType.Content=leg.GetType();
			if(leg.next!=null)
				this.lblNext.Content=leg.next.id;
			if(leg.parent!=null)
				this.lblParent.Content=leg.parent.id;
			if(leg.prev!=null)
				this.lblPrev.Content=leg.prev.id;
			

		}

		/// <summary>
		/// Runs on every destination change, so subscribers may receive an empty update string when
		/// the destination has nothing to report or fails.
		/// </summary>
		private void destination_NewUpdate(object sender, EventArgs e)
		{
			if(NewUpdate!=null)
				NewUpdate(leg.id,new LegEventArg{update=GetUpdateString()});
		}


		public string GetUpdateString()
		{
			string s="<leg targetId=\""+leg.id+"\" xsi:type=\"fp:DFLeg\">\n";		
			string destinationstring;

			try
			{
				destinationstring=destination.GetDestinationUpdate();
			}
			catch
			{
				destinationstring=string.Empty;
			}

			// A failed or empty destination fragment yields no update at all, rather than an empty
			// leg element.
			if (destinationstring==string.Empty)
				return string.Empty;
			else
				s+=destinationstring;
				s+="</leg>\n";	

			return s;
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
			get
			{
				return leg.id;
			}
		}
	}
}
