// Stand-in for the IcarusControls map control and its layers: a plain control that keeps its layers,
// its tile source and its view box, and projects degrees/radians to map points (spherical Mercator,
// metres). No tiles are fetched and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BruTile.Web;

namespace IcarusControls.WPF.MapControl
{
    public class TileSource
    {
        public GoogleMapType MapType;
    }

    public static class TileSourceFactory
    {
        public static TileSource GetGoogleTileSource(GoogleMapType type)
        {
            return new TileSource { MapType = type };
        }
    }

    /// <summary>Map points (X east, Y north, metres) from (longitude, latitude) points.</summary>
    public class MapCoordinates
    {
        private const double EarthRadius = 6378137.0;

        public Point GePointFromRad(Point lonLat)
        {
            return new Point(EarthRadius * lonLat.X, EarthRadius * Math.Log(Math.Tan(Math.PI / 4 + lonLat.Y / 2)));
        }

        public Point GePointFromDegrees(Point lonLat)
        {
            return GePointFromRad(new Point(lonLat.X * Math.PI / 180, lonLat.Y * Math.PI / 180));
        }
    }

    public class MapMouseDownEventArgs : EventArgs
    {
        public double latitude;
        public double longitude;
    }

    public enum LegInformation { None, Heading, Altitude }

    public class UcMapControl : UserControl
    {
        private readonly Canvas layers = new Canvas();

        public UcMapControl()
        {
            Coordinates = new MapCoordinates();
            Content = layers;
        }

        public event EventHandler MapMouseDown;

        public MapCoordinates Coordinates { get; private set; }
        public TileSource TileSource { get; private set; }
        public Point MapCenter { get; set; }
        public Rect ViewBox { get; private set; }

        public void LoadMap(TileSource source)
        {
            TileSource = source;
        }

        /// <summary>Shows the box between two corners (map points), in either order.</summary>
        public void ZoomToBoundiBox(Point a, Point b)
        {
            ViewBox = new Rect(a, b);
            MapCenter = new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2);
        }

        public void AddNewLayer(UIElement layer)
        {
            layers.Children.Add(layer);
        }

        protected void OnMapMouseDown(double latitude, double longitude)
        {
            if (MapMouseDown != null)
                MapMouseDown(this, new MapMouseDownEventArgs { latitude = latitude, longitude = longitude });
        }
    }

    public class MapControlLayer : Canvas
    {
        public MapControlLayer(string name)
        {
            LayerName = name;
        }

        public string LayerName { get; private set; }
    }

    public class FlightPlanMapControlLayer : MapControlLayer
    {
        private readonly Dictionary<string, Visibility> legVisibility = new Dictionary<string, Visibility>();

        public FlightPlanMapControlLayer(string name) : base(name) { }

        /// <summary>Raised with the clicked leg's id as sender.</summary>
        public event EventHandler Leg_MouseClick;

        public FlightPlan.FlightPlan FlightPlan { get; private set; }
        public string SelectedLeg { get; private set; }
        public bool IsAllPathVisible { get; set; }
        public LegInformation ChangeLegInformation { get; set; }
        public SolidColorBrush SelectedLine { get; set; }
        public SolidColorBrush UnSelectedLine { get; set; }
        public SolidColorBrush TextColor { get; set; }

        public void UpdateFlightPlan(FlightPlan.FlightPlan fp)
        {
            FlightPlan = fp;
        }

        public void LegSelection(string legId)
        {
            SelectedLeg = legId;
        }

        public void ChangeLegVisibility(string id, Visibility visibility)
        {
            legVisibility[id] = visibility;
        }

        protected void OnLegClick(string legId)
        {
            if (Leg_MouseClick != null)
                Leg_MouseClick(legId, EventArgs.Empty);
        }
    }

    public class UavMapControlLayer : MapControlLayer
    {
        public UavMapControlLayer(string name) : base(name) { }

        public USAL.Position Position { get; private set; }
        public double UpdateHeading { get; set; }
        public bool TrackVisibility { get; set; }

        public void UpdateGPSPosition(USAL.Position position)
        {
            Position = position;
        }
    }

    public class DestinationMapControlLayer : UavMapControlLayer
    {
        public DestinationMapControlLayer(string name) : base(name) { }

        public USAL.Waypoint Waypoint { get; private set; }

        public void UpdateWaypoint(USAL.Waypoint wp)
        {
            Waypoint = wp;
        }
    }

    public class HotSpotMapControlLayer : MapControlLayer
    {
        private readonly List<RTDPInterface.HotSpotAlarm> hotSpots = new List<RTDPInterface.HotSpotAlarm>();

        public HotSpotMapControlLayer(string name) : base(name) { }

        public void AddNewHotSpot(RTDPInterface.HotSpotAlarm alarm)
        {
            hotSpots.Add(alarm);
        }

        public void ImageFusioned(string fusionFileName) { }

        public void ImageRecived(string fusionFileName) { }
    }
}
