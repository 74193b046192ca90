/*
 * Shows the aircraft on a map control inside the main window and keeps it updated from the shared
 * exchange area. EnableControl loads the tiles, places the control, and subscribes position,
 * angles, current waypoint and the new-waypoint event. StartControl then adds the destination and
 * aircraft layers and starts a one-second timer. Each tick reads the stored position and heading
 * and moves the layers and the map centre, while waypoint changes are marshalled onto the timer's
 * dispatcher. StartControl must run before any waypoint arrives, because the waypoint handler uses
 * the timer's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

using IcarusControls.WPF;
using BruTile.Web;
using IcarusControls.WPF.MapControl;
using FlightMonitor.ControlsManagment;
using System.Windows.Threading;

namespace FlightMonitor
{
    /// <summary>
    /// This class is used to manage the MAP tab.
    /// It load map into the main windows and provides 
    /// the neccessary controls to enable one component. 
    /// Also, it subscribes important aircraft status and receives all data.
    /// </summary>

    #region MapManagment
    public class MapManagment
    {
        #region Attributes

        private ExchangeArea area;
        private Xmlconfig settings;
        private DispatcherTimer timer;

        private const int RESOLUTION = 200;

        private UcMapControl mapControl;
        /// <summary>
        /// True until the first position is drawn, so the initial zoom happens only once.
        /// </summary>
        private bool firstPoint = true;
        private UavMapControlLayer uavLayer;
        private Point auxPoint;
        private DestinationMapControlLayer destinationLayer;
        
        #endregion Attributes

        #region MapManagmentMethods

        public MapManagment()
        {
            area = ExchangeArea.GetInstance();

            mapControl = new UcMapControl();
            uavLayer = new UavMapControlLayer("");
            destinationLayer = new DestinationMapControlLayer("destination");
            auxPoint = new Point();
        }

        private void area_NewWaypointRecived(USAL.Waypoint wp)
        {
            // The event is raised from ExchangeArea.SetVariableChange on the caller's thread, so
            // the layer update is run on the UI dispatcher, and Invoke waits until it completes.
            timer.Dispatcher.Invoke
            (
                DispatcherPriority.Normal,

                (Action)
                delegate()
                {
                    if (destinationLayer != null)
                        destinationLayer.UpdateWaypoint(wp);
                }
            );
        }

        private void Tick(object sender, EventArgs e)
        {
            // Position is null until the first uavposition value arrives, so the map stays
            // unchanged until then.
            if (area.Position != null)
            {
                uavLayer.UpdateGPSPosition(area.Position);
                // Longitude goes to X and latitude to Y before the conversion to map coordinates.
                auxPoint = mapControl.Coordinates.GePointFromRad(new Point(area.Position.Longitude, area.Position.Latitude));
                mapControl.MapCenter = auxPoint;
                destinationLayer.UpdateGPSPosition(area.Position);

                if (firstPoint)
                {
                    // In meters
                    mapControl.ZoomToBoundiBox(new Point(auxPoint.X - 3000, auxPoint.Y - 3000),
                    new Point(auxPoint.X + 3000, auxPoint.Y + 3000));

                    firstPoint = false;
                }
            }
            if (area.Angles != null)
            {
                // The heading comes from the yaw angle and is updated whether or not a position
                // has arrived.
                uavLayer.UpdateHeading = area.Angles.Yaw;
            }
        }

        #endregion MapManagmentMethods

        #region MapManagmentProperties

        public UcMapControl MapControl
        {
            get { return mapControl; }
            set { mapControl = value; }
        }

        #endregion MapManagmentProperties

        #region DefaultMethods

        public bool EnableControl()
        {
            try
            {
                // Any failure returns false without logging, such as MainWindows not having been
                // set.
                mapControl.LoadMap(TileSourceFactory.GetGoogleTileSource(GoogleMapType.GoogleHybrid));
                area.MainWindows.mapGrid.Children.Add(this.mapControl);
                                
                SubscriveVariables();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool DisableControl()
        {
            try
            {
                area.UnSubscriveVariable(VariableList.uavposition);
                area.UnSubscriveVariable(VariableList.uavangles);
                area.MainWindows.mapGrid.Children.Remove(this.mapControl);

                return true;
            }
            catch
            {
                LogTerminal.NewMessage("Error to start Map visualization");

                return false;
            }
        }

        public bool StartControl()
        {
            try
            {
                mapControl.AddNewLayer(destinationLayer);
                mapControl.AddNewLayer(uavLayer);
                area.NewWaypointRecived += new ExchangeArea.SendWaypoint(area_NewWaypointRecived);

                // Uses a 1000 ms interval on the map control's dispatcher, so Tick runs on the UI
                // thread and can touch the control directly.
                timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 1000), DispatcherPriority.Normal, new EventHandler(Tick), mapControl.Dispatcher);
                timer.Start();

                return true;
            }
            catch
            {
                LogTerminal.NewMessage("Error to start Map visualization");

                return false;
            }
        }

        public bool StopControl()
        {
            return true;
        }

        public bool SubscriveVariables()
        {
            try
            {
                // Repeated calls do no harm, because the exchange area skips names it has already
                // subscribed.
                area.SubscriveVariable(VariableList.uavposition);
                area.SubscriveVariable(VariableList.uavangles);
                area.SubscriveVariable(VariableList.CurrentWaypoint);
                area.SubscriveEvent(EventList.newWp);

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion DefaultMethods
    }
    #endregion MapManagment
}
