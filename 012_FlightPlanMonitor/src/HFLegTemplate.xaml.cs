/*
 * Displays an HF leg and lets the user edit its distances, turn direction, course and iteration
 * bound, plus its destination through a nested control. Every edit, whether from the text boxes,
 * the direction combo or the destination control, calls GetUpdateString. That method compares the
 * controls with the leg's stored values and builds an XML leg element carrying only the changed
 * fields. The result is raised through NewUpdate with the leg id as sender. Handlers are attached
 * in the constructor before the fields are filled, but no outside subscriber can exist yet, so
 * those initial changes raise nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;




namespace FlightPlanMonitor
{
	/// <summary>
	/// Interaction logic for HFLegTemplate.xaml
	/// </summary>
	public partial class HFLegTemplate : UserControl,LegTemplate
	{
		FlightPlan.HFLeg leg;
		public event System.EventHandler NewUpdate;
		public HFLegTemplate(FlightPlan.HFLeg leg)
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

			// The combo holds the enum values themselves, so selecting leg.direction matches one
			// of these items.
			cmbDirection.Items.Add(FlightPlan.Leg.TurnDir.Left);
			cmbDirection.Items.Add(FlightPlan.Leg.TurnDir.Right);
			cmbDirection.SelectedItem=leg.direction;

			if(leg.cond!=null)
				lblCondition.Content=leg.cond.CondId;

			txtCourse.Text=leg.course.ToString();
			txtDistance2.Text=leg.d2.ToString();
			txtDistance1.Text=leg.d1.ToString();
			txtIterations.Text=leg.upperBound.ToString();
				
			
		}

		private void destination_NewUpdate(object sender, EventArgs e)
		{
			if(NewUpdate!=null)
				NewUpdate(leg.id,new LegEventArg{update=GetUpdateString()});
		}


		public string GetUpdateString()
		{
			string s="<leg targetId=\""+leg.id+"\" xsi:type=\"fp:HFLeg\">\n";
			try
			{
				if (txtDistance1.Text!= leg.d1.ToString()&& txtDistance1.Text!=string.Empty && Convert.ToDouble(txtDistance1.Text)>Convert.ToDouble(txtDistance2.Text))
					s+="\t<d1>"+this.txtDistance1.Text+"</d1>\n";

				if (txtDistance2.Text!=leg.d2.ToString() && txtDistance2.Text!=string.Empty&& Convert.ToDouble(txtDistance1.Text)>Convert.ToDouble(txtDistance2.Text))
					s+="\t<d2>"+this.txtDistance2.Text+"</d2>\n";

				if (leg.direction.ToString()!=cmbDirection.SelectedItem.ToString())
					s+="\t<direction>"+ cmbDirection.SelectedItem.ToString()+"</direction>\n";

				if (leg.course.ToString()!=txtCourse.Text && txtCourse.Text!=string.Empty)
					s+="\t<course>"+Convert.ToDouble(this.txtCourse.Text).ToString()+"</course>\n";

				if (leg.upperBound.ToString()!=txtIterations.Text && string.Empty!=txtIterations.Text)
				s+="\t<upperBound>"+Convert.ToDouble(this.txtIterations.Text).ToString()+"</upperBound>\n";


				
				s+=destination.GetDestinationUpdate();
			}
			catch
			{
				// Any parse failure, or a null combo selection, discards every field and returns
				// an empty leg element rather than an empty string.
				s="<leg targetId=\""+leg.id+"\" xsi:type=\"fp:HFLeg\">\n</leg>\n";
				return s;



			}


			// If nothing was appended after the opening tag, nothing changed, and this is reported
			// as an empty string.
			if (s=="<leg targetId=\""+leg.id+"\" xsi:type=\"fp:HFLeg\">\n")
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
			this.txtIterations.TextChanged+=new System.Windows.Controls.TextChangedEventHandler(Content_Change);
			this.cmbDirection.SelectionChanged+=new System.Windows.Controls.SelectionChangedEventHandler(Content_Change);
		}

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
