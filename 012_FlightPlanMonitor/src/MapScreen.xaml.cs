/*
 * Hosts the monitor's map window and shows flight plan manager acknowledgements as coloured status
 * labels. On the first Loaded event it loads a map tile source, creates the UAVManagment object
 * and subscribes six handlers to the acknowledgement events of the ExchangeArea singleton. The
 * update controls stay disabled until a flight plan is accepted. Each handler runs on the window's
 * dispatcher and colours its label from the code modulo 100: 0 is ok (light green), 99 is ready
 * (light blue) and anything else is an error (orange red). Clicking a label clears its colour, and
 * menu items post test acknowledgements or zoom the map to the current plan.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Data;
using IcarusControls.WPF.MapControl;
using System.Windows.Threading;
using log4net;
using FlightPlanManagerInterface;
using System.Windows.Media.Animation;

namespace FlightPlanMonitor
{
    /// <summary>
    /// Interaction logic for MapScreen.xaml
    /// </summary>
    public partial class MapScreen : Window
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created on the first load and started on the map control each time the flight plan XML
        /// acknowledgement ends in 00.
        /// </summary>
        private UAVManagment uavManagment;

        /// <summary>
        /// These three brushes are shared by all six status handlers. A click on a label resets it
        /// to no background.
        /// </summary>
        private readonly SolidColorBrush ok_Color = new SolidColorBrush(Colors.LightGreen);
        private readonly SolidColorBrush ready_Color = new SolidColorBrush(Colors.LightBlue);
        private readonly SolidColorBrush error_Color = new SolidColorBrush(Colors.OrangeRed);

        public MapScreen()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MapScreen_Loaded);
        }

        /// <summary>
        /// Loaded can fire again when the window re-enters the visual tree. The flag stops the map
        /// load and the subscriptions from repeating, which would make each acknowledgement run its
        /// handler twice.
        /// </summary>
        private bool isLoadedFirstTime = false;
        void MapScreen_Loaded(object sender, RoutedEventArgs e)
        {
            if (!isLoadedFirstTime)
            {
                // Initiation of UI Components

                ExchangeArea exchange = ExchangeArea.getInstance();
                uCmapControl.LoadMap(TileSourceFactory.GetGoogleTileSource(BruTile.Web.GoogleMapType.GoogleLabels));

                uavManagment = new UAVManagment();

                exchange.FlightPlanXMLStatus += new FlightPlanManagerACK(FlightPlanXMLStatus);
                exchange.UpdateStatus += new FlightPlanManagerACK(UpdateStatus);
                exchange.WPGenerationStatus += new FlightPlanManagerACK(WpGenerationsStatus);
                exchange.SkipResults += new FlightPlanManagerACK(SkipStatus);
                exchange.GoToLegResults += new FlightPlanManagerACK(GoToStatus);
                exchange.SetConditionResults += new FlightPlanManagerACK(ConditionStatus);
                // Stays off until FlightPlanXMLStatus receives a code whose remainder is 0.
                updateManagement.IsEnabled = false;
                isLoadedFirstTime = true;            
            }
        }

        private void FlightPlanXMLStatus(int code)
        {
            // Invoke runs the body on the window's dispatcher thread, so the handler can be raised
            // from any thread. The caller waits until the label has been updated.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                // Only the last two digits matter: 200 gives 0 (ok), 499 gives 99 (ready), 104
                // gives 4 (error). The C# remainder keeps the sign, so -100 is ok but -1 is an
                // error.
                if (code % 100 == 0)
                {
                    // Each accepted plan calls Start again on the same UAVManagment object.
                    uavManagment.Start(uCmapControl);
                    txtFlightPlanStatus.Background = ok_Color;
                    updateManagement.IsEnabled = true;
                }
                else if (code % 100 == 99)
                {
                    txtFlightPlanStatus.Background = ready_Color;
                }
                else
                {                 
                    txtFlightPlanStatus.Background = error_Color;
                }
            });
        }

        /// <summary>
        /// Uses the same code mapping for the update label and has no other effect.
        /// </summary>
        private void UpdateStatus(int code)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                if (code % 100 == 0)
                {
                    TxtUpdateStatus.Background = ok_Color;
                }
                else if (code % 100 == 99)
                {
                    TxtUpdateStatus.Background = ready_Color;
                }
                else
                {
                    TxtUpdateStatus.Background = error_Color;
                }
            });
        }

        /// <summary>
        /// Uses the same code mapping for the waypoint generation label.
        /// </summary>
        private void WpGenerationsStatus(int code)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                if (code % 100 == 0)
                {
                    txtWaypointGenStatus.Background = ok_Color;
                }
                else if (code % 100 == 99)
                {
                    txtWaypointGenStatus.Background = ready_Color;
                }
                else
                {
                    txtWaypointGenStatus.Background = error_Color;
                }
            });
        }

        /// <summary>
        /// Uses the same code mapping for the condition label.
        /// </summary>
        private void ConditionStatus(int code)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                if (code % 100 == 0)
                {
                    txtCondition.Background = ok_Color;
                }
                else if (code % 100 == 99)
                {
                    txtCondition.Background = ready_Color;
                }
                else
                {
                    txtCondition.Background = error_Color;
                }
            });
        }

        /// <summary>
        /// Uses the same code mapping for the skip label.
        /// </summary>
        private void SkipStatus(int code)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                if (code % 100 == 0)
                {
                    txtSkip.Background = ok_Color;
                }
                else if (code % 100 == 99)
                {
                    txtSkip.Background = ready_Color;
                }
                else
                {
                    txtSkip.Background = error_Color;
                }
            });
        }

        /// <summary>
        /// Uses the same code mapping for the go-to label.
        /// </summary>
        private void GoToStatus(int code)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                if (code % 100 == 0)
                {
                    txtGoTo.Background = ok_Color;
                }
                else if (code % 100 == 99)
                {
                    txtGoTo.Background = ready_Color;
                }
                else
                {
                    txtGoTo.Background = error_Color;
                }
            });
        }
     
        #region Event Handlers

        /// <summary>
        /// Setting the background to null removes the status colour until the next acknowledgement.
        /// The cast expects the handler to be attached to a Label, as are the five below.
        /// </summary>
        private void txtFlightPlanStatus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Background = null;
        }

        private void txtWaypointGenStatus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Background = null;
        }

        private void TxtUpdateStatus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Background = null;
        }

        private void txtSkip_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Background = null;
        }

        private void txtGoTo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Background = null;
        }

        private void txtCondition_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Background = null;
        }

        private void mIDebug_Click(object sender, RoutedEventArgs e)
        {
                // Both codes have remainder 0, so whichever status events they are routed to show
                // ok. If one reaches FlightPlanXMLStatus, it also runs that handler's success
                // branch.
                ExchangeArea.getInstance().RecivedFPManagerACK(100);
                ExchangeArea.getInstance().RecivedFPManagerACK(200);
        }

        #endregion

        private void mIZoomToFP_Click(object sender, RoutedEventArgs e)
        {
            // The box comes back in degrees and is converted to map points before zooming; the
            // corners go in as [0], [1], as when a plan is loaded.
            Point[] boundibox = FlightPlanHelper.GetFlightPlanBoundiBox(ExchangeArea.getInstance().FP_CurrentFlightPlan);
            boundibox[0] = ExchangeArea.getInstance().FPMoMapScreen.uCmapControl.Coordinates.GePointFromDegrees(boundibox[0]);
            boundibox[1] = ExchangeArea.getInstance().FPMoMapScreen.uCmapControl.Coordinates.GePointFromDegrees(boundibox[1]);
            ExchangeArea.getInstance().FPMoMapScreen.uCmapControl.ZoomToBoundiBox(boundibox[0], boundibox[1]);
            // After zooming, the current flight plan is drawn again through the window that
            // ExchangeArea holds as FPMoMapScreen.
            ExchangeArea.getInstance().FPMoMapScreen.graphFP.PrintGraph(ExchangeArea.getInstance().FP_CurrentFlightPlan);
        }
    }
}
