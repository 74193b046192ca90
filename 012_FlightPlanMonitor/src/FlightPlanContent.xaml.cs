/*
 * Dockable panel for working with one flight plan. Load_FlightPlan reads an XML file, parses and
 * checks it and fills the stage list, and Load_FPinFlightPlanLayer draws the plan on a map layer.
 * Picking a stage, a leg or a leg on the map shows that leg's parameter template. Add stores the
 * shown template as a pending update keyed by its Leg, and the pending set becomes update XML,
 * either previewed on the map or sent. Commands go out as prefixed events through ExchangeArea's
 * container. Most handlers swallow exceptions, so actions taken without a loaded plan, a selection
 * or a created layer do nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AvalonDock;
using Microsoft.Win32;
using IcarusControls.WPF.MapControl;
using FlightPlan;
using FlightPlanManagerInterface;
using log4net;
using System.Reflection;

namespace FlightPlanMonitor
{
	/// <summary>
	/// Interaction logic for FlightPlanContent.xaml
	/// </summary>
	public partial class FlightPlanContent : DockableContent
	{
		private const string UAV_PLATE = "ECEPL";
		private string flightPlanString=string.Empty;
		private OpenFileDialog filedialog;
		private FlightPlan.FlightPlan flightPlan;
		private FlightPlanMapControlLayer flightPlanLayer;
		/// <summary>
		/// Pending updates, one edited template per Leg; keys are Legs found in flightPlan, so
		/// lookups are made with Legs from that same loaded plan.
		/// </summary>
		private System.Collections.Generic.Dictionary<Leg,LegTemplate> legToUpadateList;
		

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public FlightPlanContent()
		{
			this.InitializeComponent();
			legToUpadateList =new System.Collections.Generic.Dictionary<Leg,LegTemplate>();
			this.filedialog = new OpenFileDialog();
			this.filedialog.DefaultExt = ".xml";
			this.filedialog.Filter = "FlightPlan files (.xml)|*.xml";        
		}
		
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if(MessageBox.Show("Go to selected leg?","Confirm Go to",MessageBoxButton.YesNo)==MessageBoxResult.Yes)
			{
				this.Send_Goto();
			}
		}
		private void btmSendUpdate_Click(object sender, RoutedEventArgs e)
		{
			// Sends the generated update XML only when a plan is loaded and the user confirms.
			if(this.flightPlan!=null && MessageBox.Show("Send current Update","Confirm FlightPlan Update",MessageBoxButton.YesNo)==MessageBoxResult.Yes)
				ExchangeArea.getInstance().container.EventFired(UAV_PLATE + ".UpdateXML", this.Generate_StringUpdate());
		}
		private void btmSkip_Click(object sender, RoutedEventArgs e)
		{
			// The Skip event carries the whole loaded plan object.
			if(this.flightPlan!=null && MessageBox.Show("Skip current leg?","Confirm Skip Current Leg",MessageBoxButton.YesNo)==MessageBoxResult.Yes)
				ExchangeArea.getInstance().container.EventFired(UAV_PLATE + ".Skip", this.flightPlan);
		}
		private void cmbGoto_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		    try
		    {
		    Leg leg=this.flightPlan.FindLeg(this.cmbGoto.SelectedItem as string);
		    this.Update_LegPreview(leg);
		    this.Select_LegInMap(leg.id);
		    }catch{}
		}
		#region Flight plan Map
		/// <summary>
		/// sender carries the clicked leg's id. The stage is selected first so that
		/// cmbStage_SelectionChanged refills cmbLegs; the leg id that follows can then be found in
		/// that list, and the cmbLegs change previews and highlights the leg again.
		/// </summary>
		private void flightPlanLayer_Leg_MouseClick(object sender, EventArgs e)
		{   
			try
		    {
		    Leg legselected=this.flightPlan.FindLeg(sender as string);
		    this.Update_LegPreview(legselected);
		    this.cmbStage.SelectedItem=legselected.stage.id;
		    this.cmbLegs.SelectedItem=legselected.id;
		    this.Select_LegInMap(legselected.id);
		    }catch{}
		}
		private void btmViewMap_Click(object sender, RoutedEventArgs e)
		{
			this.Load_FPinFlightPlanLayer();
		}
		private void btmPrevUpdate_Click(object sender, RoutedEventArgs e)
		{
		    this.Load_UpdateInMap();
		}
		/// <summary>
		/// If the leg already has a pending update, the stored template is shown again rather than
		/// replaced. Otherwise the template now shown is stored and the leg id is added to the
		/// update list. When the shown content is not a LegTemplate, the cast throws before Add and
		/// nothing is stored.
		/// </summary>
		private void btmAddUpdate_Click(object sender, RoutedEventArgs e)
		{
            try
            {
		    string legid=this.cmbLegs.SelectedValue as string;
		    Leg newleg=this.flightPlan.FindLeg(legid);
		    if(newleg!=null)
		    {
		        if(this.legToUpadateList.Keys.Contains(newleg))
		        {
		            this.lstLegParameters.Content=this.legToUpadateList[newleg];
		        }
		        else
		        {
		            this.legToUpadateList.Add(newleg,(LegTemplate)this.lstLegParameters.Content);
		            this.cmbLegUpdate.Items.Add(legid);
		        }
		    }
            }catch{}
		}
		private void btmClearUpdate_Click(object sender, RoutedEventArgs e)
		{
		if(MessageBox.Show("Delete Selected Update","Confirm delete Update",MessageBoxButton.YesNo)==MessageBoxResult.Yes)
			{string legid=string.Empty;
		try
		{
				// "as" yields null when nothing is selected; null differs from string.Empty, so
				// Clear_LegUpdate is reached and handles the null there.
				legid=this.cmbLegUpdate.SelectedItem as string;
		}
		catch { return;}
				if(legid!=string.Empty)
				{
				this.Clear_LegUpdate(legid);
				}
            }
		}
		private void btmClearAllUpdate_Click(object sender, RoutedEventArgs e)
		{
			if(MessageBox.Show("Delete All Update","Confirm delete Update",MessageBoxButton.YesNo)==MessageBoxResult.Yes)
			{
		    this.Clear_Updates();
			}
		}
		private void cmbLegUpdate_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		    try
            {
            Leg leg=this.flightPlan.FindLeg(this.cmbLegUpdate.SelectedItem as string);
            this.Update_LegPreview(leg);
		    this.Select_LegInMap(leg.id);
		    }catch{}
		}
		private void cmbStage_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		    try
		    {
		    // Rebuilds the leg list from the chosen stage; clearing it first drops the previous
		    // stage's ids.
		    Stage newStage=this.flightPlan.FindStage(this.cmbStage.SelectedItem as string);
		    this.cmbLegs.Items.Clear();
		    foreach(Leg leg in newStage.legsCol)
		        this.cmbLegs.Items.Add(leg.ID);
            }catch{}
		}
		private void cmbLegs_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		    try
		    {
   		        Leg leg=this.flightPlan.FindLeg(this.cmbLegs.SelectedItem as string);
                this.Update_LegPreview(leg);
		        this.Select_LegInMap(leg.id);
		    }catch{}
		}
        #endregion
		#region Send Commands
        /// <summary>
        /// True once a file has been parsed and checked successfully.
        /// </summary>
        public bool isLoadFlightPlan
        {
            get { return this.flightPlan != null; }
        }
        /// <summary>
        /// Looks up the leg chosen in cmbGoto and sends its id together with its stage id. A lookup
        /// failure or a missing leg sends nothing.
        /// </summary>
        public void Send_Goto()
		{
            Leg legTo;
            try
            {
                legTo=this.flightPlan.FindLeg(this.cmbGoto.SelectedItem as string);
            }
            catch{ return;}
		    if(legTo!=null)
		    {
                ExchangeArea.getInstance().container.EventFired(UAV_PLATE + ".GoToLeg", new LegId(legTo.ID, legTo.stage.ID));
		    }
		}
        public void Send_FlightPlan()
        {
            // The raw file text is sent, not the parsed plan; the text stays empty until a load
            // succeeds.
            if (this.flightPlanString != string.Empty)
            {
                try
                {
                    ExchangeArea.getInstance().container.EventFired(UAV_PLATE + ".FlightPlanXML", this.flightPlanString);
                    LogTerminal.GetInsntance().NewMessage("Enviado FlightPlan al FlightPlan Manager");
                }catch 
                {
                    LogTerminal.GetInsntance().NewMessage("Error Sending Flight Plan check the Flight Plan Loaded");
                }
            }else LogTerminal.GetInsntance().NewMessage("Error Sending Flight Plan check the Flight Plan Loaded");
        }
		#endregion
        #region Load FlightPlan
		public void Load_FPinFlightPlanLayer()
		{
            // The layer, the three event subscriptions and the click handler are set up only once,
            // so repeated calls do not subscribe or attach them twice; later calls only redraw.
            if (this.flightPlanLayer == null)
            {
                this.flightPlanLayer = new FlightPlanMapControlLayer("FlightPlan");

                //Suscribe to Exchange Area Event's
                ExchangeArea.getInstance().container.SubscribeEvent(UAV_PLATE + ".WPGenerationOn", ExchangeArea.getInstance().service);
                ExchangeArea.getInstance().container.SubscribeEvent(UAV_PLATE + ".FlightPlanXML_ACK", ExchangeArea.getInstance().service);
                ExchangeArea.getInstance().container.SubscribeEvent(UAV_PLATE + ".CurrentLeg", ExchangeArea.getInstance().service);

                this.flightPlanLayer.Leg_MouseClick += new EventHandler(flightPlanLayer_Leg_MouseClick);
            }

		    // Redraw errors are written to the log terminal and not passed on.
		    if(this.flightPlan!=null)
		    {
            try
		    {
		    this.flightPlanLayer.UpdateFlightPlan(this.flightPlan);
		    }
            catch(Exception ex)
            {
                LogTerminal.GetInsntance().NewMessage(ex.Message);
            }
		    }
		}
		public void Load_FlightPlan()
		{
			// ShowDialog returns null or false when the dialog is cancelled; only an explicit true
			// loads a file.
			Nullable<bool> result=filedialog.ShowDialog();
			if (result == true)
            {
				try
				{
				// Set filename
				string filename = filedialog.FileName;
				string text = File.ReadAllText(filename);

				//Parse Fligth Plan
				XMLFPParser parser=new XMLFPParser();
				parser.SetContent(text);
				FlightPlan.FlightPlan plan=parser.Parse();
				plan.Check();
				// The raw text is kept so updates can later be applied to a fresh parse of the
				// same file. Text, plan and stage list are replaced only after parsing and
				// checking succeed; on failure the previous ones stay.
				this.flightPlanString = text;
				this.flightPlan=plan;

				this.cmbStage.Items.Clear();
				foreach(Stage stage in this.flightPlan.stages)
					this.cmbStage.Items.Add(stage.id);
					}catch (Exception ex) 
					{
					MessageBox.Show(ex.Message,"Error");
	                }
			}
		}
		
		#endregion
		#region Update FlightPlan
		public void Load_UpdateInMap()
		{
            // Updates are previewed on a fresh parse of the stored text, so whatever the Updater
            // does happens on tmp and not on flightPlan, whose Legs key the pending updates.
            if (this.flightPlan == null) return;
            FlightPlan.FlightPlan tmp;
			XMLFPParser parser = new XMLFPParser();
			parser.SetSettings();
			parser.SetContent(flightPlanString);
			tmp=parser.Parse();
			tmp.Check();
			// Parsing and checking run before the try, so only failures while building, applying
			// or drawing the update are logged here.
			try
			{
                string update = this.Generate_StringUpdate();
                Updater checkerupdater =new Updater(update,tmp);
				checkerupdater.Update();
				    this.flightPlanLayer.UpdateFlightPlan(tmp);
			}
			catch
			{
				LogTerminal.GetInsntance().NewMessage("Error to apply updates");
			}
		}
		public void Clear_Updates()
		{
		this.legToUpadateList.Clear();
		this.cmbLegUpdate.Items.Clear();
		}
		
		/// <summary>
		/// Removes the first pending leg whose id matches, along with its list entry. The break is
		/// needed because removing from the dictionary while its keys are enumerated would make the
		/// next foreach step throw InvalidOperationException. A null id does nothing.
		/// </summary>
		private void Clear_LegUpdate(string legId)
		{
            if (legId != null)
            {
			foreach(Leg leg in this.legToUpadateList.Keys)
				{
				if(legId==leg.id)
					{
					this.legToUpadateList.Remove(leg);
					this.cmbLegUpdate.Items.Remove(legId);
					break;
					}
                }
			}
		}
		/// <summary>
		/// Chooses the template by the leg's full runtime type name. For the editable types, a
		/// pending template for the leg is shown so its edits are kept; otherwise a new template is
		/// built from the leg. BasicScan, Fix and any other type leave the previous content
		/// showing. A null leg throws, and the calling handlers swallow that.
		/// </summary>
		private void Update_LegPreview(Leg leg)
		{
		switch(leg.GetType().ToString())
	      {
	      case "FlightPlan.IFLeg":
		    if(this.legToUpadateList.Keys.Contains(leg))
			{
			this.lstLegParameters.Content=this.legToUpadateList[leg];
			}
		  else
		        {
		    IFLegTemplate iflegpage=new IFLegTemplate(leg as IFLeg);
		    this.lstLegParameters.Content=iflegpage;
	              }
            break;
		  case "FlightPlan.DFLeg":
		    if(this.legToUpadateList.Keys.Contains(leg))
			{
			this.lstLegParameters.Content=this.legToUpadateList[leg];
			}
		  else
		        {
		    DFLegTemplate dflegpage=new DFLegTemplate(leg as DFLeg);
		    this.lstLegParameters.Content=dflegpage;
	              }
             break;
		  case"FlightPlan.TFLeg":
		    if(this.legToUpadateList.Keys.Contains(leg))
			{
			this.lstLegParameters.Content=this.legToUpadateList[leg];
			}
		  else
		        {
		    TFLegTemplate tflegpage=new TFLegTemplate(leg as TFLeg);
		    this.lstLegParameters.Content=tflegpage;
	              }
             break;
		  case"FlightPlan.IntersectionLeg":
		    
		    if(this.legToUpadateList.Keys.Contains(leg))
			{
			this.lstLegParameters.Content=this.legToUpadateList[leg];
			}
		  else
		        {
		    IntersectionLegTemplate ilegpage=new IntersectionLegTemplate(leg as IntersectionLeg);
		    this.lstLegParameters.Content=ilegpage;
	              }
             break;
		  case "FlightPlan.IterativeLeg":
		    if(this.legToUpadateList.Keys.Contains(leg))
			{
			this.lstLegParameters.Content=this.legToUpadateList[leg];
			}
		  else
		        {
		    IterativeLegTemplate itlegpage=new IterativeLegTemplate(leg as IterativeLeg);
		    this.lstLegParameters.Content=itlegpage;
	              }
		    break;
		  case "FlightPlan.BasicScan":
		    break;
		  case "FlightPlan.Fix":
		    break;
		  case "FlightPlan.HFLeg":
		    if(this.legToUpadateList.Keys.Contains(leg))
			{
			this.lstLegParameters.Content=this.legToUpadateList[leg];
			}
		  else
		        {
		    HFLegTemplate hflegpage=new HFLegTemplate(leg as HFLeg);
		    this.lstLegParameters.Content=hflegpage;
	              }
		    break;
		  case"FlightPlan.RFLeg":
		    if(this.legToUpadateList.Keys.Contains(leg))
			{
			this.lstLegParameters.Content=this.legToUpadateList[leg];
			}
		  else
		        {
		    RFLegTemplate rflegpage=new RFLegTemplate(leg as RFLeg);
		    this.lstLegParameters.Content=rflegpage;
	              }
            break;
	      }
		}
		/// <summary>
		/// Needs flightPlanLayer, which exists only after Load_FPinFlightPlanLayer has run.
		/// </summary>
		private void Select_LegInMap(string legId)
		{
			this.flightPlanLayer.LegSelection(legId);
		}
		#endregion
		/// <summary>
		/// Builds the FlightPlanUpdate XML for flightPlan, which must not be null. Stages and legs
		/// are visited in plan order, and each pending leg adds its template's GetUpdateString
		/// text.
		/// </summary>
		private string Generate_StringUpdate()
		{
			
			string UpdateString=string.Empty;
			string legsstr=string.Empty;
			UpdateString+="<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n";
			UpdateString+="<fpu:FlightPlanUpdate\r\n";
			UpdateString+="xmlns:fpu='http://icarus.upc.es/schema/FlightPlanUpdate/1.1'\r\n";
			UpdateString+="xmlns:fp='http://icarus.upc.es/schema/FlightPlan/1.1'\r\n";
			UpdateString+="xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'\r\n";
			UpdateString+="xsi:schemaLocation='http://icarus.upc.es/schema/FlightPlanUpdate/1.1 file:C:\\FlightPlanUpdate-1.1.xsd'>\r\n";
			UpdateString+="<Change>\r\n";
			UpdateString+="<MainFP targetId='"+this.flightPlan.id+"'>\r\n";
			UpdateString+="<stages>\r\n";
			foreach(Stage stage in this.flightPlan.stages)
			{
				foreach(Leg leg in stage.legsCol)
				{
					if(this.legToUpadateList.Keys.Contains(leg))
					{
						legsstr+=this.legToUpadateList[leg].GetUpdateString();
					}
				}
				// A stage element is written only when one of its legs has a pending update, and
				// legsstr is then reset for the next stage. For example, with stage S1 holding L1
				// and L2, stage S2 holding L3, and only L2 pending, the result is one stage
				// targetId='S1' holding L2's text. With nothing pending, the stages element is
				// empty.
				if(legsstr!=string.Empty)
				{
				UpdateString+="<stage targetId='"+stage.id+"'>\n";
				UpdateString+="<legs>\n";
				UpdateString+=legsstr;
				UpdateString+="</legs>\n";
				UpdateString+="</stage>\n";
				legsstr=string.Empty;
				}
			}
			UpdateString+="</stages>\n</MainFP>\n</Change>\n</fpu:FlightPlanUpdate>\n";
			return UpdateString;
		}
	}
}
