using System;
using System.Collections.Generic;
using System.Linq;
using FlightPlan;

namespace FlightPlan.Optimizer.Wfs.FeatureTypes
{
    /// <summary>
    /// Represents a feature type in the EFFIS forest service.
    /// </summary>
    public abstract class AbstractFeatureType
    {
        /// <summary>
        /// Set only through The_Geom, which reparses it and refreshes the lat/lon fields and
        /// The_Geom_Waypoint together.
        /// </summary>
        private string _the_geom; /// THE_GEOM format in CSV... it is: "POINT (LAT LON)"        
        protected double _the_geom_lat; /// LAT component
        protected double _the_geom_lon; /// LON component        

        // HOTSPOT/FIRE INFORMATION
        /// <summary>
        /// Feature Id.
        /// </summary>
        public string Id { get; set; }        // csv: FID

        /// <summary>
        /// The feature geometry.
        /// </summary>
        public string The_Geom 
        {
            get { return _the_geom; }
            set
            {
                // The raw text is stored before parsing, so a malformed value stays stored even
                // when ResetTheGeom throws.
                _the_geom = value;
                ResetTheGeom();
            }
        }

        /// <summary>
        /// The feature geometry represented by a navigation Waypoint instance.
        /// </summary>
        public Waypoint The_Geom_Waypoint { get; private set; }

        /// <summary>
        /// Country ISO Code.
        /// </summary>
        public string Country { get; set; }   // csv: NUTS_0

        /// <summary>
        /// Province name
        /// </summary>
        public string Province { get; set; }  // csv: NUTS_1

        /// <summary>
        /// Commune name
        /// </summary>
        public string Commune { get; set; } // csv: NUTS_3

        /// <summary>
        /// Feature Land Cover
        /// </summary>
        public string Class { get; set; } // csv: CLASS

        #region Abstract Methods

        /// <summary>
        /// Loads the feature information from a csv line.
        /// </summary>
        /// <param name="csvLine">Line containing the feature information obtained from the EFFIS Forest Index Service.</param>
        public abstract void LoadFromCsvLine(string csvLine);

        /// <summary>
        /// Obtain a ListViewItem representing the feature information.
        /// </summary>
        /// <returns>List view item containing the feature information.</returns>
        public abstract System.Windows.Forms.ListViewItem ToListViewItem();

        #endregion Abstract Methods

        #region Getters
        /// <summary>
        /// Obtain an array containing listview column names used by hotspots and fires.
        /// </summary>
        /// <param name="type">Feature type.</param>
        /// <returns>String array containing the column names.</returns>
        public static string[] GetListViewColumnNames(FeatureType type)
        {
            // Column names depend only on whether the type is a hotspot or a fire kind; all three
            // variants of each share one column set.
            switch (type)
	        {
                case FeatureType.Hotspots1Day :
                case FeatureType.Hotspots7Days :
                case FeatureType.HotspotsAll :
                    return Hotspot.GetListViewColumnNames();
                case FeatureType.Fires7Days :
                case FeatureType.Fires30Days :
                case FeatureType.FiresAll :
                    return Fire.GetListViewColumnNames();                    
                default:
                    // Any FeatureType not listed here is rejected rather than mapped to a default.
                    throw new ArgumentException("type");
	        }            
        }

        /// <summary>
        /// Creates an empty instance of a feature.
        /// </summary>
        /// <param name="type">Feature type.</param>
        /// <returns>Feature instance.</returns>
        public static AbstractFeatureType CreateFeature(FeatureType type)
        {
            // Must stay in step with GetListViewColumnNames and the list factory so each type maps
            // to the same class everywhere.
            switch (type)
            {
                case FeatureType.Hotspots1Day:
                case FeatureType.Hotspots7Days:
                case FeatureType.HotspotsAll:
                    return new Hotspot();
                case FeatureType.Fires7Days:
                case FeatureType.Fires30Days:
                case FeatureType.FiresAll:
                    return new Fire();
                default:
                    throw new ArgumentException("type");
            }
        }
        /// <summary>
        /// Creates an instance of a feature loading the csv line information.
        /// </summary>
        /// <param name="type">Feature type.</param>
        /// <param name="csvLine">Csv line containin the feature information.</param>
        /// <returns>Feature instance filled with the specified information.</returns>
        public static AbstractFeatureType CreateFeature(FeatureType type, string csvLine)
        {
            // The constructor parses the line, so a malformed line throws here instead of
            // returning a partly filled feature.
            switch (type)
            {
                case FeatureType.Hotspots1Day:
                case FeatureType.Hotspots7Days:
                case FeatureType.HotspotsAll:
                    return new Hotspot(csvLine);
                case FeatureType.Fires7Days:
                case FeatureType.Fires30Days:
                case FeatureType.FiresAll:
                    return new Fire(csvLine);
                default:
                    throw new ArgumentException("type");
            }
        }

        #endregion Getters


        /// <summary>
        /// Initializes properties with empty values.
        /// </summary>
        public AbstractFeatureType()
        { }

        /// <summary>
        /// Creates a navigation Waypoint at the feature position.
        /// </summary>
        /// <returns>Waypoint at the feature latitude and longitude.</returns>
        public virtual Waypoint ToWaypoint()
        {
            // Builds a new Waypoint on each call, unlike The_Geom_Waypoint, which is rebuilt only
            // when The_Geom is set.
            return new Waypoint(null, null, new global::FlightPlan.GPSCoords(_the_geom_lat, true), new global::FlightPlan.GPSCoords(_the_geom_lon, false), false, null);
        }

        /// <summary>
        /// Sets feature attributes to the instance.
        /// </summary>
        /// <param name="id">Feature Id</param>
        /// <param name="the_geom">Feature geometry in format(lat lon) => POINT (43.123456 -8.345678)</param>
        protected void SetProperties(string id, string the_geom)
        {
            this.Id = id;
            // Setting The_Geom here triggers parsing of the coordinates.
            this.The_Geom = the_geom;
        }

        /// <summary>
        /// Splits the csv line into components.
        /// The file contains a comma in the THE_GEOM components, and its elements are wrapped by quotes.
        /// It is necessary to process these components and split to the right place.
        /// </summary>
        /// <param name="csvLine">Line containing the feature data.</param>
        /// <returns>String array containing the extracted data.</returns>
        protected string[] SplitCsvLine(string csvLine)
        {
            bool betweenQuotes = false;
            bool splitBetweenQuotes = false;
            
            // First pass only checks whether any comma sits inside quotes, so plain lines take the
            // cheap Split below.
            foreach (char c in csvLine)
            {
                // între "" => nu partim
                if (c == '\"')
                {
                    // Quote characters toggle the state and are never checked as separators.
                    betweenQuotes = !betweenQuotes;
                    continue;
                }
                if(betweenQuotes && c == ',') splitBetweenQuotes = true;
            }


            if (! splitBetweenQuotes)
            {
                // Quotes are kept in the fields when splitting this way.
                return csvLine.Split(',');
            }
            
            // complicatele situaciones, hacemos la prueba:
            betweenQuotes = false;
            char[] newCsvLine = csvLine.ToCharArray();
            for (int i = 0; i < newCsvLine.Length; i++)
            {
                char c = newCsvLine[i];
                // entre ""
                if (c == '\"')
                {
                    betweenQuotes = !betweenQuotes;
                    continue;
                }
                // Commas inside quotes are masked as '#' so Split ignores them; a '#' already in
                // the data is turned into a comma afterwards as well.
                if (betweenQuotes && c == ',')
                {
                    newCsvLine[i] = '#';
                }
            }

            // volver a string
            string buf = new string(newCsvLine);
            string[] dataArray = buf.Split(',');

            // Example: 1,"POINT (4,5)",x is masked to 1,"POINT (4#5)",x, splits into 3 fields, and
            // the middle one becomes "POINT (4,5)" again.
            for (int i = 0; i < dataArray.Length; i++)
            {
                if (dataArray[i].Contains('#'))
                {
                    dataArray[i] = dataArray[i].Replace('#', ',');
                }                
            }

            return dataArray;
        }

        /// <summary>
        /// Updates the value of latitude and longitude values.
        /// </summary>
        private void ResetTheGeom()
        {
            // recalcular lat y lon
            // POINT -> convertir a (lat lon)
            string newStr = _the_geom.Replace("POINT (", "");
            // Example: "POINT (43.12 -8.34)" becomes "43.12 -8.34", giving lat 43.12 and lon
            // -8.34.
            newStr = newStr.Replace(")", "");
            // Exactly one space between the numbers is assumed; extra spaces shift the components
            // and break the parse.
            string[] components = newStr.Split(' ');

            // The invariant culture makes '.' the decimal separator whatever the machine locale.
            _the_geom_lat = Double.Parse(components[0], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            _the_geom_lon = Double.Parse(components[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

            // waypoint
            The_Geom_Waypoint = new Waypoint(null, null, new global::FlightPlan.GPSCoords(_the_geom_lat, true), new global::FlightPlan.GPSCoords(_the_geom_lon, false), false, null);

        }

    }
}
