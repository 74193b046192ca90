/*
 * Displays a scan-point leg with editable course and distances and a nested destination control,
 * and publishes an XML leg update through NewUpdate whenever any of them changes. GetUpdateString
 * compares each text box with the leg's stored value, writes only the fields that differ and
 * appends the destination fragment. The element is tagged fp:ScanPointLeg, and the leg id is
 * passed as the event sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;




namespace FlightPlanMonitor
{
	/// <summary>
	/// Interaction logic for ScanPointTemplate.xaml
	/// </summary>
	public partial class ScanPointTemplate : UserControl,LegTemplate
	{
		FlightPlan.ScanPoint leg;
		public event System.EventHandler NewUpdate;
		public ScanPointTemplate(FlightPlan.ScanPoint leg)
		{
			this.InitializeComponent();			
			SetEvents();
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
			this.txtCourse.Text=leg.course.ToString();
			this.txtDistance2.Text=leg.d2.ToString();
			this.txtDistance1.Text=leg.d1.ToString();
			
				

		}

		private void destination_NewUpdate(object sender, EventArgs e)
		{
			if(NewUpdate!=null)
				NewUpdate(leg.id,new LegEventArg{update=GetUpdateString()});
		}


		public string GetUpdateString()
		{
			string s="<leg targetId=\""+leg.id+"\" xsi:type=\"fp:ScanPointLeg\">\n";
			try
			{
				// d1 and d2 are sent only while d1 exceeds d2; a blank or non-numeric d2 throws
				// and ends in the catch below.
				if (txtDistance1.Text!= leg.d1.ToString()&& txtDistance1.Text!=string.Empty && Convert.ToDouble(txtDistance1.Text)>Convert.ToDouble(txtDistance2.Text))
					s+="\t<d1>"+this.txtDistance1.Text+"</d1>\n";

				if (txtDistance2.Text!=leg.d2.ToString() && txtDistance2.Text!=string.Empty&& Convert.ToDouble(txtDistance1.Text)>Convert.ToDouble(txtDistance2.Text))
					s+="\t<d2>"+this.txtDistance2.Text+"</d2>\n";

				if (leg.course.ToString()!=txtCourse.Text && txtCourse.Text!=string.Empty)
					s+="\t<course>"+Convert.ToDouble(this.txtCourse.Text).ToString()+"</course>\n";

				s+=destination.GetDestinationUpdate();
			}
			catch
			{
				// On any failure the caller gets an empty leg element, which differs from the
				// empty string returned when nothing changed.
				s="<leg targetId=\""+leg.id+"\" xsi:type=\"fp:ScanPointLeg\">\n</leg>\n";
				return s;
			}


			// If the string still equals the opening tag, no field changed and the destination
			// added nothing.
			if (s=="<leg targetId=\""+leg.id+"\" xsi:type=\"fp:ScanPointLeg\">\n")
				return string.Empty;
			else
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
		private void SetEvents()
		{
			this.txtCourse.TextChanged+=new System.Windows.Controls.TextChangedEventHandler(Content_Change);		
			this.txtDistance1.TextChanged+=new System.Windows.Controls.TextChangedEventHandler(Content_Change);		
			this.txtDistance2.TextChanged+=new System.Windows.Controls.TextChangedEventHandler(Content_Change);	
		}
		/// <summary>
		/// GetUpdateString catches its own errors, so this catch only handles anything that escapes
		/// it, in which case no event is raised.
		/// </summary>
		private void Content_Change(object sender, EventArgs e)
		{
			string update;
			try
			{
				update=GetUpdateString();
			}
			catch
			{
				return;
			}
			if(NewUpdate!=null)
				NewUpdate(leg.id,new LegEventArg{update=update});
		}
	}
}
