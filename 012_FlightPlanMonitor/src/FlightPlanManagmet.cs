/*
 * Runs the flight plan monitor panel. The operator picks a plan XML file, which is parsed, checked
 * and shown in a tree, a GoTo combo and a map layer. The plan is then sent, followed by waypoint
 * generation and skip or go-to commands, all fired as events through the container held by the
 * ExchangeArea singleton. Map-screen menu items and the exchange area's acknowledgement callbacks
 * are hooked once, on the first Loaded. The acknowledgement codes set the flags that gate the
 * commands, and update or condition results are applied to the current plan on the dispatcher
 * thread before the map is redrawn.
 */
namespace FlightPlanMonitor {
    using log4net;
    using System;
    using FlightPlan;
    using FlightPlanManagerInterface;
    using IcarusControls.WPF.MapControl;
    using System.Windows.Controls;
    using Microsoft.Win32;
    using System.Windows.Media;
    using System.IO;
    using System.Windows;
    using System.Collections.Generic;

    /// <summary>
    /// Lógica de interacción para FlightPlanManagmet.xaml
    /// </summary>
    public partial class FlightPlanManagmet : UserControl {

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Becomes true only when FlightPlanXMLStatus gets a code ending in 00; waypoint
        /// generation, skip and go-to refuse to run while it is false.
        /// </summary>
        private bool isFlightPLanSended = false;
        /// <summary>
        /// Set by WpGenerationsStatus; while true, opening another plan does nothing and shows no
        /// message to the operator.
        /// </summary>
        private bool isStartedWPGeneration = false;
        /// <summary>
        /// WPF can raise Loaded more than once, for example when the control is re-attached to the
        /// visual tree, so this keeps the exchange-area subscriptions from being added twice.
        /// </summary>
        private bool isLoadedFirstTime = false;
        private ExchangeArea area;
        /// <summary>
        /// Raw XML text of the loaded plan, sent as-is by mISendFp_Click; null means no plan is
        /// loaded, which isLoadFlightPlan reports.
        /// </summary>
        private string flightPlan;
        private OpenFileDialog filedialog;

        /// <summary>
        /// Only the control's own tree and buttons are wired here; hooks into the map screen and
        /// the exchange area wait for Loaded, when the singleton is fetched.
        /// </summary>
        public FlightPlanManagmet() {
            InitializeComponent();
            this.Loaded+=new RoutedEventHandler(FlightPlanManagmet_Loaded);
            tvFpTree.SelectedItemChanged+=new RoutedPropertyChangedEventHandler<object>(tvFpTree_SelectedItemChanged);
            btmGoTo.Click+=new RoutedEventHandler(btmGoTo_Click);
            btmSkip.Click+=new RoutedEventHandler(btmSkip_Click);
            filedialog=new OpenFileDialog();
            filedialog.DefaultExt=".xml";
            filedialog.Filter="FlightPlan files (.xml)|*.xml";
        }

        //Inicializacion control
        void FlightPlanManagmet_Loaded(object sender,RoutedEventArgs e) {//Subscribe to mapcontrol methods
            if (!isLoadedFirstTime) {
                area=ExchangeArea.getInstance();
                area.FPMoMapScreen.mIOpen.Click+=new RoutedEventHandler(mIOpen_Click);
                area.FPMoMapScreen.mISendFp.Click+=new RoutedEventHandler(mISendFp_Click);
                area.currentLeg+=new CurrentLeg(this.CurrentLeg);
                area.FPMoMapScreen.mIWpGen.Click+=new RoutedEventHandler(mIWpGen_Click);
                area.FlightPlanXMLStatus+=new FlightPlanManagerACK(FlightPlanXMLStatus);
                area.UpdateStatus+=new FlightPlanManagerACK(UpdateStatus);
                area.WPGenerationStatus+=new FlightPlanManagerACK(WpGenerationsStatus);
                area.SetConditionResults+=new FlightPlanManagerACK(ConditionStatus);
                area.NewLegSelectedEvent+=new NewLegSelected(area_NewLegSelectedEvent);
                isLoadedFirstTime=true;
            }
        }

        void area_NewLegSelectedEvent(string id) {
            Change_ViewLegDescription(id);
        }

        //Cargar flightplan
        void mIOpen_Click(object sender,RoutedEventArgs e) {
            // There are three cases. If a plan is loaded and generation has not started, the
            // operator confirms before the plan is replaced. If nothing is loaded and generation
            // has not started, the dialog opens directly. If generation has started, the click is
            // ignored.
            if (isLoadFlightPlan&&!isStartedWPGeneration) {
                if (MessageBox.Show("There are a loaded FlightPlan, Open new FlightPlan?","Confirm Open FlightPlan",MessageBoxButton.YesNo)==MessageBoxResult.Yes) {
                    Load_FlightPlan();
                }
            } else
            if (!isStartedWPGeneration) Load_FlightPlan();
        }

        /// <summary>
        /// Generation is only offered after the plan is acknowledged as sent; once confirmed, the
        /// start event is fired and code 299, whose last two digits mark pending, is passed to the
        /// exchange area.
        /// </summary>
        void mIWpGen_Click(object sender,RoutedEventArgs e) {
            if (isFlightPLanSended) {
                if (MessageBox.Show("Start Waypoint generations? If Waypoint generation is started, can't be send other FlightPlan ","Confirm Waypoint Generation",MessageBoxButton.YesNo)==MessageBoxResult.Yes) {
                    ExchangeArea.getInstance().container.EventFired("ECEPL.StartWpGeneration",null);
                    ExchangeArea.getInstance().RecivedFPManagerACK(299);
                }
            } else
                MessageBox.Show("No Flightplan loaded in FlightPlan Manager");
        }

        /// <summary>
        /// The XML text itself is the event payload, and 199 (pending) is passed on after the send;
        /// an exception from any of the three calls is caught and logged with the same message as
        /// having no plan.
        /// </summary>
        void mISendFp_Click(object sender,RoutedEventArgs e) {
            if (!string.IsNullOrEmpty(flightPlan)) {
                try {
                    ExchangeArea.getInstance().container.EventFired("ECEPL.FlightPlanXML",flightPlan);
                    LogTerminal.GetInsntance().NewMessage("Enviado FlightPlan al FlightPlan Manager");
                    area.RecivedFPManagerACK(199);
                } catch {
                    LogTerminal.GetInsntance().NewMessage("Error Sending Flight Plan check the Flight Plan Loaded");
                }
            } else
                LogTerminal.GetInsntance().NewMessage("Error Sending Flight Plan check the Flight Plan Loaded");
        }

        //Metodos Control de Vuelo
        void btmSkip_Click(object sender,RoutedEventArgs e) {
            // Skip sends the whole current plan object as its payload, followed by pending code
            // 699; the confirmation text reads the current-leg label that CurrentLeg keeps up to
            // date.
            if (isFlightPLanSended) {
                if (MessageBox.Show("Skip leg "+lblCurrentLeg.Content.ToString(),"Confirm Skip Current Leg",MessageBoxButton.YesNo)==MessageBoxResult.Yes) {
                    ExchangeArea.getInstance().container.EventFired("ECEPL.Skip",area.FP_CurrentFlightPlan);
                    ExchangeArea.getInstance().RecivedFPManagerACK(699);
                }
            } else
                MessageBox.Show("No Flightplan loaded in FlightPlan Manager");
        }

        /// <summary>
        /// The combo holds leg ids from the plan's path, so the selected text is looked up back to
        /// a leg, whose id and stage id form the LegId sent; 599 (pending) follows.
        /// </summary>
        void btmGoTo_Click(object sender,RoutedEventArgs e) {
            if (isFlightPLanSended) {
                if (cmbGoTo.SelectedItem!=null) {
                    if (MessageBox.Show("Go to leg "+cmbGoTo.SelectedItem.ToString(),"Confirm send GOTO command",MessageBoxButton.YesNo)==MessageBoxResult.Yes) {
                        Leg gotoLeg=area.FP_CurrentFlightPlan.FindLeg(cmbGoTo.SelectedItem.ToString());
                        ExchangeArea.getInstance().container.EventFired("ECEPL.GoToLeg",new LegId(gotoLeg.id,gotoLeg.stage.id));
                        ExchangeArea.getInstance().RecivedFPManagerACK(599);
                    }
                } else {
                    MessageBox.Show("No Leg selected for GOTO command");
                }
            } else
                MessageBox.Show("No Flightplan loaded in FlightPlan Manager");
        }

        //Metodos del treeview
        void tvFpTree_SelectedItemChanged(object sender,RoutedPropertyChangedEventArgs<object> e) {
            // The header text is the plan name, a stage id or a leg id, as built by Load_TreeView.
            // It is handed to the exchange area, whose NewLegSelectedEvent is wired to
            // area_NewLegSelectedEvent.
            if (tvFpTree.SelectedItem!=null)
                area.FireNewLegSelectedEvent(((TreeViewItem)tvFpTree.SelectedItem).Header.ToString());
        }

        #region Events
        //Select Leg from flight plan layer
        private void flightPlanLayer_Leg_MouseClick(object sender,EventArgs e) {
            // The layer passes the clicked leg id as the sender; exceptions from either step are
            // discarded, so a bad click never reaches the map layer's event code.
            try {
                Change_ViewLegDescription(sender as string);
                Select_LegInMap(sender as string);
            } catch {
            }
        }

        //Select Leg from update layer
        private void Up_updateLayer_Leg_MouseClick(object sender,EventArgs e) {
            try {
                Change_ViewLegDescription(sender as string);
                // A leg clicked on the update layer is highlighted there, and
                // Change_ViewLegDescription also highlights it on the flight plan layer when the
                // id names a leg.
                area.Up_updateLayer.LegSelection(sender as string);
            } catch {
            }
        }

        //Action when new leg active
        private void CurrentLeg(FlightPlanManagerInterface.LegId legid) {
            // The callback can come from a non-UI thread, so the label is set through Invoke,
            // which waits until the dispatcher has run it.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,new Action(
                delegate() {
                    lblCurrentLeg.Content=legid.legId;
                }));
        }

        //Get FlightPlanManager ACK
        private void FlightPlanXMLStatus(int code) {
            // ACK codes are read by their last two digits: 00 means success, 99 means pending,
            // anything else means failure. For example, 100 marks the plan as sent, 199 and 101 do
            // not. The update-layer click handler is attached once, however many success codes come.
            if (code%100==0) {
                isFlightPLanSended=true;
                // Delegates built from the same instance and method compare equal, so the -=
                // removes a handler added on an earlier success before the new one is added.
                area.Up_updateLayer.Leg_MouseClick-=new EventHandler(Up_updateLayer_Leg_MouseClick);
                area.Up_updateLayer.Leg_MouseClick+=new EventHandler(Up_updateLayer_Leg_MouseClick);
            } else if (code%100==99) {
                isFlightPLanSended=false;
            } else {
                isFlightPLanSended=false;
            }
        }

        private void WpGenerationsStatus(int code) {
            // Runs synchronously on the UI thread. A pending code such as the 299 sent by
            // mIWpGen_Click leaves the flag as it was, while 200 sets it and 201 clears it.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,new Action(
                delegate() {
                    if (code%100==0) {
                        isStartedWPGeneration=true;
                    } else if (code%100==99) {
                        return;
                    } else {
                        isStartedWPGeneration=false;
                    }
                }));
        }

        //Update Flight plan with new updates
        private void UpdateStatus(int code) {
            Updater upd;
            if (code%100==0) {
                // The update is applied to the plan and the UI refreshed on the dispatcher thread,
                // queued with BeginInvoke, which does not wait for it to run.
                upd=new Updater(area.Up_CurrentUpdate,area.FP_CurrentFlightPlan);
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,new Action(
                    delegate() {
                        upd.Update();
                        // Reselects the leg so its description is rebuilt from the updated plan.
                        if (area.FP_CurrentLegSelected!=null)
                            Change_ViewLegDescription(area.FP_CurrentLegSelected.id);
                        area.FP_flightPlanLayer.UpdateFlightPlan(area.FP_CurrentFlightPlan);
                    }));
            } else if (code%100==99) {
                return;
            }
        }

        private void ConditionStatus(int code) {
            if (code%100==0) {
                // The condition result may change which path the plan follows, so the GoTo combo
                // is rebuilt from the new path after the map redraws. The condition is applied on the
                // dispatcher thread, as the updates are; it is read first, as the Update tab clears it.
                SetCondition cond=area.UP_CurrentCondition;
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,new Action(
                    delegate() {
                        Updater.UpdateCondition(cond.condId,cond.condRes,area.FP_CurrentFlightPlan);
                        area.FP_flightPlanLayer.UpdateFlightPlan(area.FP_CurrentFlightPlan);
                        List<Leg> path=FlightPlanHelper.GetPath(area.FP_CurrentFlightPlan);
                        // Clearing drops the current GoTo selection; the operator must pick again
                        // from the new path.
                        cmbGoTo.Items.Clear();
                        foreach (Leg leg in path) {
                            cmbGoTo.Items.Add(leg.id);
                        }
                    }));
            } else if (code%100==99) {
                return;
            }
        }
        #endregion
        //------------------------------------ACCIONES CONTROL LOCAL--------------------------------

        #region ActionAndEvents

        //Control partes de flightplan
        private void Load_FlightPlan() {
            Nullable<bool> result;
            // The view is reset before the dialog opens. If the operator cancels, an empty plan
            // stays in place and the previous XML text in flightPlan is cleared.
            ResetView();
            result=filedialog.ShowDialog();
            // ShowDialog yields true only when the operator accepts a file; false or null skips
            // loading.
            if (result.GetValueOrDefault()&&result.HasValue) {
                // Any exception from reading, parsing, checking, drawing, the tree, the zoom or
                // the graph lands in the catch. The catch drops the XML text so the plan counts as
                // not loaded, then passes failure code 101.
                try {
                    //Parse Flihgt Plan
                    string file=filedialog.FileName;
                    flightPlan=File.ReadAllText(file);
                    XMLFPParser parser=new XMLFPParser();
                    parser.SetContent(flightPlan);
                    area.FP_CurrentFlightPlan=parser.Parse();
                    area.FP_CurrentFlightPlan.Check();
                    //Load WP in combo
                    List<Leg> path=FlightPlanHelper.GetPath(area.FP_CurrentFlightPlan);
                    foreach (Leg leg in path) cmbGoTo.Items.Add(leg.id);
                    // flightPlan was assigned above, and Load_FPinFlightPlanLayer needs it set
                    // before it draws the plan.
                    Load_FPinFlightPlanLayer();
                    Load_TreeView();
                    //ZOOM to Bounbding Box
                    System.Windows.Point[] boundingbox=FlightPlanHelper.GetFlightPlanBoundiBox(ExchangeArea.getInstance().FP_CurrentFlightPlan);
                        boundingbox[0]=ExchangeArea.getInstance().FPMoMapScreen.uCmapControl.Coordinates.GePointFromDegrees(boundingbox[0]);
                        boundingbox[1]=ExchangeArea.getInstance().FPMoMapScreen.uCmapControl.Coordinates.GePointFromDegrees(boundingbox[1]);
                        ExchangeArea.getInstance().FPMoMapScreen.uCmapControl.ZoomToBoundiBox(boundingbox[0],boundingbox[1]);
                        //Create Detail level
                        ExchangeArea.getInstance().FPMoMapScreen.graphFP.PrintGraph(ExchangeArea.getInstance().FP_CurrentFlightPlan);
                } catch (Exception e) {
                   flightPlan=null;
                   area.RecivedFPManagerACK(101);
                    MessageBox.Show(e.Message,"Error");
                }
            }
        }

        /// <summary>
        /// Treats the id as a leg first. A leg reuses its template from the current updates keyed
        /// by leg id. If that lookup throws, a new template is built and, for intersection legs,
        /// its NewCondition is wired to update management. Anything else is tried as a stage, and
        /// an unknown id leaves no description and no selected template.
        /// </summary>
        private void Change_ViewLegDescription(string legId) {
            area.FP_CurrentLegSelected=area.FP_CurrentFlightPlan.FindLeg(legId);
            if (area.FP_CurrentLegSelected!=null) {//seleccion de leg
                try {//check if exist updates
                    area.FP_CurrentTemplateSelected=area.Up_CurrentUpdates[area.FP_CurrentLegSelected.id];
                } catch {
                    area.FP_CurrentTemplateSelected=TemplateManagment.GetTemplate(area.FP_CurrentLegSelected);
                    // An exact type check, so a subclass of IntersectionLegTemplate gets no
                    // NewCondition handler.
                    if (area.FP_CurrentTemplateSelected.GetType()==typeof(IntersectionLegTemplate))
                        ((IntersectionLegTemplate)area.FP_CurrentTemplateSelected).NewCondition+=new EventHandler(area.FPMoMapScreen.updateManagement.UpdateManagment_NewCondition);

                }
                svDescription.Content=area.FP_CurrentTemplateSelected;
                Select_LegInMap(legId);
            } else {//seleccion de stage
                Stage newStage=area.FP_CurrentFlightPlan.FindStage(legId);
                svDescription.Content=null;
                area.FP_CurrentTemplateSelected=null;
                if (newStage!=null) {
                    svDescription.Content=new StageTemplate(newStage);
                }
            }
        }

        /// <summary>
        /// The layer is created, added to the map and subscribed on the first call only; later
        /// calls just redraw, and nothing is drawn while no XML text is held. Draw errors go to the
        /// log terminal instead of the caller.
        /// </summary>
        public void Load_FPinFlightPlanLayer() {
            if (area.FP_flightPlanLayer==null) {//Init if not init
                area.FP_flightPlanLayer=new FlightPlanMapControlLayer("FlightPlan");
                area.FPMoMapScreen.uCmapControl.AddNewLayer(area.FP_flightPlanLayer);
                ExchangeArea.getInstance().SubscribeEvent("CurrentLeg");
                area.FP_flightPlanLayer.Leg_MouseClick+=new EventHandler(flightPlanLayer_Leg_MouseClick);
            }
            if (flightPlan!=null) {//load if flightplan parsed
                try {
                    area.FP_flightPlanLayer.UpdateFlightPlan(area.FP_CurrentFlightPlan);
                } catch (Exception e) {
                    LogTerminal.GetInsntance().NewMessage(e.Message);
                }
            }
        }

        /// <summary>
        /// Builds a three-level tree of plan, then stages, then legs, with intersection legs
        /// (matched by exact type) shaded light blue; the headers carry the ids that tree selection
        /// sends on.
        /// </summary>
        private void Load_TreeView() {
            TreeViewItem fplan=new TreeViewItem() { Header=area.FP_CurrentFlightPlan.name };
            TreeViewItem stage;
            foreach (Stage stg in area.FP_CurrentFlightPlan.stages) {
                stage=new TreeViewItem() { Header=stg.id };
                foreach (Leg lg in stg.legsCol) {
                    if (lg.GetType()==typeof(IntersectionLeg))
                        stage.Items.Add(new TreeViewItem() { Header=lg.id,Background=new SolidColorBrush(Colors.LightBlue) });
                    else
                        stage.Items.Add(new TreeViewItem() { Header=lg.id });
                }
                fplan.Items.Add(stage);
            }
            tvFpTree.Items.Add(fplan);
        }

        //reset flightplanlayer, flightplan, treeview
        private void ResetView() {
            // An empty plan replaces the old one, so methods that query area.FP_CurrentFlightPlan,
            // such as Change_ViewLegDescription, still have an object to search.
            area.FP_CurrentFlightPlan=new global::FlightPlan.FlightPlan();
            flightPlan=null;
            if (area.FP_flightPlanLayer!=null) area.FP_flightPlanLayer.UpdateFlightPlan(null);
            tvFpTree.Items.Clear();
            cmbGoTo.Items.Clear();
        }

        /// <summary>
        /// True while the XML text of a successfully loaded plan is held.
        /// </summary>
        private bool isLoadFlightPlan {
            get {
                return flightPlan!=null;
            }
        }
        private void pathVisibility_Checked(object sender,RoutedEventArgs e) {
            area.FP_flightPlanLayer.IsAllPathVisible=true;
        }

        private void pathVisibility_Unchecked(object sender,RoutedEventArgs e) {
            area.FP_flightPlanLayer.IsAllPathVisible=false;
        }


        #endregion ActionAndEvents

        #region AuxFunctions
        /// <summary>
        /// Highlights the leg on the flight plan layer; this reads area.FP_flightPlanLayer, which
        /// Load_FPinFlightPlanLayer creates.
        /// </summary>
        private void Select_LegInMap(string legId) {
            area.FP_flightPlanLayer.LegSelection(legId);
        }



        #endregion
    }
}
