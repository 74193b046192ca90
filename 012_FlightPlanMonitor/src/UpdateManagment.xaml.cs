/*
 * Collects edits to legs of the currently loaded flight plan, lists them, previews the result on a
 * map layer and sends them as one FlightPlanUpdate XML document. On first load it joins the shared
 * ExchangeArea: it adds a hidden update layer to the map and subscribes to status and
 * leg-selection events. Added leg templates raise NewUpdate, and each fragment is stored per stage
 * id and leg id in CurrentUpdates. Apply_Update then copies the current plan, applies the
 * condition and the built XML with Updater, and redraws the layer. The buttons act only after a
 * flight-plan status code ending in 00, and success codes clear all pending edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlightPlan;
using System.Windows;
using System.Windows.Controls;
using FlightPlanManagerInterface;
using IcarusControls.WPF.MapControl;
using System.Windows.Threading;

namespace FlightPlanMonitor
{
    /// <summary>
    /// Interaction logic for UpdateManagment.xaml
    /// </summary>
    public partial class UpdateManagment : UserControl
    {

        /// <summary>
        /// XML prologue and opening elements. GetUpdate appends MainFP and the stages and closes
        /// the Change and FlightPlanUpdate elements.
        /// </summary>
        private const string header ="<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n <fpu:FlightPlanUpdate\r\nxmlns:fpu='http://icarus.syretia.es/schema/FlightPlanUpdate/1.1'\r\n xmlns:fp='http://icarus.syretia.es/schema/FlightPlan/1.1'\r\n xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'\r\n xsi:schemaLocation='http://icarus.syretia.es/schema/FlightPlanUpdate/1.1 file:C:\\FlightPlanUpdate-1.1.xsd'>\r\n <Change>\r\n";

        //--------------------------------------------------
        // private varibales
        //--------------------------------------------------
        private Dictionary<string, Dictionary<string, string>> CurrentUpdates;
        private List<string> UpdateList;
        private List<SetCurrentCondition> ConditionsList;
        private ExchangeArea area;
        /// <summary>
        /// Working copy that previews are applied to. Write_NewUpdate and Apply_Update rebuild it
        /// from area.FP_CurrentFlightPlan, so the live plan stays unchanged.
        /// </summary>
        private FlightPlan.FlightPlan Fpupdate;
        private FlightPlanMapControlLayer updateLayer;
        /// <summary>
        /// Set only by FlightPlanXMLStatus. It gates every button and the preview checkbox.
        /// </summary>
        private bool isFlightPLanSended = false;
        /// <summary>
        /// Makes the layer creation and event subscriptions happen once, even if Loaded fires again
        /// when the control is shown again.
        /// </summary>
        private bool isLoadedFirstTime = false;
        #region Constructors
        public UpdateManagment()
        {
            InitializeComponent();
            CurrentUpdates = new Dictionary<string, Dictionary<string, string>>();
            UpdateList = new List<string>();
            Loaded += new RoutedEventHandler(UpdateManagmet_Loaded);
            
            btmAdd.Click += new RoutedEventHandler(btmAdd_Click);
            btmClear.Click += new RoutedEventHandler(btmClear_Click);
            btmDelete.Click += new RoutedEventHandler(btmDelete_Click);
            btmSend.Click += new RoutedEventHandler(btmSend_Click);
            chbPreviewUpdate.Checked += new RoutedEventHandler(chbPreviewUpdate_Checked);
            chbPreviewUpdate.Unchecked += new RoutedEventHandler(chbPreviewUpdate_Unchecked);
            lstUpdates.SelectionChanged += new SelectionChangedEventHandler(lstUpdates_SelectionChanged);
        }

        private void lstUpdates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstUpdates.SelectedItem != null)
            {
                // The list items are leg ids, as added by Add_CurrentLeg.
                string id = lstUpdates.SelectedItem.ToString();
                area.FireNewLegSelectedEvent(id);
            }

        }
        #endregion

        #region "Controls Events"
        private void chbPreviewUpdate_Unchecked(object sender, RoutedEventArgs e)
        {
            if (isFlightPLanSended)
            {
                area.FP_flightPlanLayer.Visibility = Visibility.Visible;
                updateLayer.Visibility = Visibility.Hidden;
            }

        }
        private void chbPreviewUpdate_Checked(object sender, RoutedEventArgs e)
        {
            // Checking switches to the update layer and recomputes the preview. Unchecking only
            // switches back, without recomputing.
            if (isFlightPLanSended)
            {
                area.FP_flightPlanLayer.Visibility = Visibility.Hidden;
                updateLayer.Visibility = Visibility.Visible;
                Apply_Update();
            }
        }

        private void btmSend_Click(object sender, RoutedEventArgs e)
        {
            if (isFlightPLanSended)
            {
                if (MessageBox.Show("Send current Update", "Confirm FlightPlan Update", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // GetUpdate is called twice, but nothing changes CurrentUpdates in between, so
                    // the sent text and the stored Up_CurrentUpdate match.
                    ExchangeArea.getInstance().container.EventFired("ECEPL.UpdateXML", GetUpdate());
                    ExchangeArea.getInstance().Up_CurrentUpdate = this.GetUpdate();
                    ExchangeArea.getInstance().RecivedFPManagerACK(399);
                }
            }
            else
                MessageBox.Show("No Flightplan loaded in FlightPlan Manager");
        }

        private void btmDelete_Click(object sender, RoutedEventArgs e)
        {

            if (isFlightPLanSended)
            {
                if (MessageBox.Show("Delete Selected Update", "Confirm delete Update", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Delete_Update();
                }
            }
            else
                MessageBox.Show("No Flightplan loaded in FlightPlan Manager");
        }

        private void btmClear_Click(object sender, RoutedEventArgs e)
        {
            if (isFlightPLanSended)
            {
                if (MessageBox.Show("Delete All Update", "Confirm delete Update", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Clear_Updates();
                }
            }
            else
                MessageBox.Show("No Flightplan loaded in FlightPlan Manager");
        }

        private void btmAdd_Click(object sender, RoutedEventArgs e)
        {
            if (isFlightPLanSended)
            {
                Add_CurrentLeg();
            }
            else
                MessageBox.Show("No Flightplan loaded in FlightPlan Manager");
        }
        #endregion

        private void UpdateManagmet_Loaded(object sender, RoutedEventArgs e)
        {
            if (!isLoadedFirstTime)
            {
                 this.area = ExchangeArea.getInstance();
                 this.updateLayer = new FlightPlanMapControlLayer("FlightPlanXML");
                 area.Up_updateLayer = updateLayer;
                 area.SubscribeEvent("UpdateXML");
                 area.SubscribeEvent("SetCondition");
                 // The layer starts hidden, and only the preview checkbox shows it.
                 area.FPMoMapScreen.uCmapControl.AddNewLayer(updateLayer);
                 updateLayer.Visibility = Visibility.Hidden;
                 area.NewLegSelectedEvent += new NewLegSelected(area_NewLegSelectedEvent);
                 area.FlightPlanXMLStatus += new FlightPlanManagerACK(FlightPlanXMLStatus);
                 area.UpdateStatus += new FlightPlanManagerACK(UpdateStatus);
                 area.SetConditionResults += new FlightPlanManagerACK(ConditionStatus);
                 isLoadedFirstTime = true;
            }
        }

      

        private void area_NewLegSelectedEvent(string id)
        {
            if (updateLayer !=null)
            {
                this.updateLayer.LegSelection(id);
            }
        }

        /// <summary>
        /// Codes are read by their last two digits. For example, 200 % 100 = 0 marks a plan as
        /// loaded and drops all pending edits, while 299 or 201 clear the flag, so the buttons show
        /// the warning instead.
        /// </summary>
        private void FlightPlanXMLStatus(int code)
        {
            
            if(code % 100 ==0)
            {
                this.isFlightPLanSended =true;
                // The clearing is queued on the control's dispatcher because it touches
                // lstUpdates.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.Fpupdate = null;
                    this.Clear_Updates();
                }));

            }else if(code % 100 ==99)
            {
                this.isFlightPLanSended =false;
            }else
            {
                this.isFlightPLanSended =false;
            }

        }

        /// <summary>
        /// A remainder of 0 clears all pending edits. A remainder of 99 does nothing, and any other
        /// code empties area.Up_CurrentUpdate but keeps the list.
        /// </summary>
        private void UpdateStatus(int code)
        {
            
            if (code % 100 == 0)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => 
                {
                    this.Clear_Updates();
                }));

            }
            else if (code % 100 == 99)
            {

            }
            else
            {

                area.Up_CurrentUpdate = String.Empty;
            }

        }

        private void ConditionStatus(int code)
        {
            // Only a remainder of 0 acts; any other code keeps the current condition.
            if (code % 100 == 0)
            {
                // Only the condition is done with; the pending leg updates stay, as the list shows them.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => 
                {
                    area.UP_CurrentCondition = null;
                }));
            }
            else if (code % 100 == 99)
            {

            }
        }
        
        #region "private methods"
       

        public void Add_CurrentLeg()
        {
            // Each leg id is added at most once; a duplicate selection is ignored. No fragment is
            // stored until the template raises NewUpdate. An IntersectionLegTemplate is listed but
            // not subscribed, so it never adds anything to CurrentUpdates.
            if (area.FP_CurrentLegSelected != null)

                if (area.Up_CurrentUpdates.Keys.Any(x => x == area.FP_CurrentLegSelected.id) != true)
                {
                    area.Up_CurrentUpdates.Add(area.FP_CurrentLegSelected.id, area.FP_CurrentTemplateSelected);
                    lstUpdates.Items.Add(area.FP_CurrentLegSelected.id);
                    if (area.FP_CurrentTemplateSelected.GetType().ToString() != "FlightPlanMonitor.IntersectionLegTemplate")
                        area.Up_CurrentUpdates[area.FP_CurrentLegSelected.id].NewUpdate += UpdateManagment_NewUpdate;
                }

        }

        public void UpdateManagment_NewCondition(object sender, EventArgs e)
        {
            // The sender is taken as the condition id string, and the cast requires e to be a
            // ConditionEventArgs.
            area.UP_CurrentCondition = new FlightPlanManagerInterface.SetCondition(sender as string, ((ConditionEventArgs)e).index);
            Apply_Update();
        }

        private void UpdateManagment_NewUpdate(object sender, EventArgs e)
        {
            
            // The sender is the leg id, as BasicScanTemplate passes leg.id when raising NewUpdate.
            Write_NewUpdate(sender as string, ((LegEventArg)e).update);
            Apply_Update();

        }

        public void Delete_Update()
        {
          
                if (lstUpdates.SelectedItem != null)
                {
                    string id = lstUpdates.SelectedItem.ToString();
                    if (Fpupdate == null)
                        Fpupdate = area.FP_CurrentFlightPlan.DeepCopy();
                    // The leg is looked up in the copy only to find its stage id.
                    Leg leg = Fpupdate.FindLeg(id);
                    // The template is unsubscribed before the removal, so it stops writing
                    // fragments even if the removal below fails.
                    area.Up_CurrentUpdates[id].NewUpdate -= UpdateManagment_NewUpdate;
                    try 
                    {
                        // If the leg never raised an update, its stage key may be absent. The
                        // KeyNotFoundException path then removes the leg only from the area and
                        // the list.
                        CurrentUpdates[leg.stage.id].Remove(id);
                        area.Up_CurrentUpdates.Remove(id);
                        lstUpdates.Items.Remove(id);
                    }
                    catch (KeyNotFoundException)
                    {
                        area.Up_CurrentUpdates.Remove(id);
                        lstUpdates.Items.Remove(id);
                    }
                    
                    Apply_Update();
                }
        }

        public void Clear_Updates()
        {
            CurrentUpdates.Clear();
            // All templates are unsubscribed before the maps are emptied, so later edits in them
            // do not bring old legs back. The preview is then redrawn from the unchanged plan.
            foreach (string k in area.Up_CurrentUpdates.Keys)
                area.Up_CurrentUpdates[k].NewUpdate -= UpdateManagment_NewUpdate;
            area.Up_CurrentUpdates.Clear();
            lstUpdates.Items.Clear();
            Apply_Update();

        }

        public string GetUpdate()
        {
            string u = header;

            if (Fpupdate == null)
                Fpupdate = area.FP_CurrentFlightPlan.DeepCopy();

            // Fpupdate is used here only for its id. Example: CurrentUpdates {"S1": {"L3": frag}}
            // gives one stage element with targetId S1 whose legs contain frag. An empty
            // CurrentUpdates gives an empty stages element.
            u+="<MainFP targetId='"+ Fpupdate.id+"'>\r\n <stages>\r\n";

            foreach(string s in CurrentUpdates.Keys)
            {
                u += "<stage targetId='" + s + "'>\n";
                u += "<legs>\n";

                foreach (string s1 in CurrentUpdates[s].Keys)
                {
                    u += CurrentUpdates[s][s1];
                }
                u += "</legs>\n";
                u += "</stage>\n";

            }
            u+= "</stages>\n</MainFP>\n</Change>\n</fpu:FlightPlanUpdate>\n";

            return u;
        }

        private void Write_NewUpdate(string legid, string update)
        {
            // A fresh copy is taken to find the leg's stage. A new fragment replaces the earlier
            // one for the same leg, so only the latest state of each leg is sent. An empty
            // fragment is stored too but adds no text.
            this.Fpupdate = area.FP_CurrentFlightPlan.DeepCopy();
            Leg leg = Fpupdate.FindLeg(legid);

            if (!CurrentUpdates.ContainsKey(leg.stage.id))
                CurrentUpdates.Add(leg.stage.id, new Dictionary<string, string>());

            if (!CurrentUpdates[leg.stage.id].ContainsKey(leg.id))
                CurrentUpdates[leg.stage.id].Add(leg.id, update);
            else
                CurrentUpdates[leg.stage.id][leg.id] = update;
   
        }

        public void Apply_Update()
        {
            try
            {
                // Each preview starts from a fresh copy, applies the current condition first and
                // then the built update, so earlier previews never stack.
                Fpupdate = area.FP_CurrentFlightPlan.DeepCopy();

                if(area.UP_CurrentCondition != null)
                Updater.UpdateCondition(area.UP_CurrentCondition.condId, area.UP_CurrentCondition.condRes,Fpupdate);

                if (Fpupdate == null)
                    Fpupdate = area.FP_CurrentFlightPlan;

                Updater up = new Updater(this.GetUpdate(), this.Fpupdate);
                up.Update();
                updateLayer.UpdateFlightPlan(Fpupdate);
            }
            catch(Exception ex)
            {
                // Any failure reaches the caller as a plain Exception that carries only the
                // original message.
                throw new Exception(ex.Message);
            }
        }
        #endregion

    }
}
