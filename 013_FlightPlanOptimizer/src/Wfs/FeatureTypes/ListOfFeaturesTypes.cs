using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FlightPlan.Optimizer.Wfs.FeatureTypes
{
    /// <summary>
    /// Class representing a list of features.
    /// </summary>
    public class ListOfFeaturesTypes : List<AbstractFeatureType>
    {
        /// <summary>
        /// Creates a list of a given type loading the data from the specified file.
        /// </summary>
        /// <param name="type">Feature type.</param>
        /// <param name="filename">Csv file containing the desired information.</param>
        /// <returns>List of features loaded from the file.</returns>
        public ListOfFeaturesTypes CreateListOfFeatures(FeatureType type, string filename)
        {
            // This returns a new list and leaves the list it is called on unchanged.
            switch (type)
            {
                case FeatureType.Hotspots1Day:
                case FeatureType.Hotspots7Days:
                case FeatureType.HotspotsAll:
                    return new ListOfHotspots(type, filename);

                case FeatureType.Fires7Days:
                case FeatureType.Fires30Days:
                case FeatureType.FiresAll:
                    return new ListOfFires(type, filename);
                default:
                    throw new ArgumentException("type");
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ListOfFeaturesTypes() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Feature type.</param>
        /// <param name="csvFilename">Csv file containing the desired information.</param>
        public ListOfFeaturesTypes(FeatureType type, string csvFilename)
        {
            this.Load(type, csvFilename);
        }

        /// <summary>
        /// Load the specified featurestypes depending on the given type from
        /// the specified csv file.
        /// </summary>
        /// <param name="type">Feature type.</param>
        /// <param name="csvFilename">File containing the data</param>
        public void Load(FeatureType type, string csvFilename)
        {
            // Earlier contents are dropped even if the header check below then throws.
            this.Clear();

            string[] lines = File.ReadAllLines(csvFilename);
            // Headers are compared in lower case after the whole file is read; an empty file makes
            // lines[0] throw.
            if (type == FeatureType.Hotspots1Day && !lines[0].ToLower().Equals("fid,the_geom,hs_date,hs_time,conf,country,province,commune,corine,lat,lon"))
                throw new Exception("The header doesn't contain the correct data.\nBe sure that contains Hotspot1Day information.");
            if ( (type == FeatureType.Hotspots7Days || type == FeatureType.HotspotsAll) && !lines[0].ToLower().Equals("fid,the_geom,hs_date,hs_time,conf,country,province,commune,corine,class,lat,lon"))
                throw new Exception("The header doesn't contain the correct data.\nBe sure that contains Hotspot7Days information.");
            if (type == FeatureType.Fires7Days && !lines[0].ToLower().Equals("fid,the_geom,firedate,country,province,commune,area_ha,countryful,x,y,lastupdate"))
                throw new Exception("The header doesn't contain the correct data.\nBe sure that contains Fire7Days information.");
            if ((type == FeatureType.Fires30Days || type == FeatureType.FiresAll) && !lines[0].ToLower().Equals("fid,the_geom,firedate,country,province,commune,area_ha,countryful,class,x,y,lastupdate"))
                throw new Exception("The header doesn't contain the correct data.\nBe sure that contains Fire30Days information.");

            // Line 0 is the header; every line after it must be a valid record, including a
            // trailing blank line, which throws.
            for(int i = 1; i < lines.Length; i++)
                this.Add(AbstractFeatureType.CreateFeature(type, lines[i]));

        }

        /// <summary>
        /// Removes the first feature whose identifier matches the given one.
        /// </summary>
        /// <param name="id">Id used to filter the features.</param>
        public void FilterId(string id)
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Only the first match is removed; duplicate ids after it remain.
                if (this[i].Id.Equals(id))
                {
                    this.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Filter the features in the specified country.
        /// </summary>
        /// <param name="country">Country to filter by.</param>
        public void FilterByCountry(string country)
        {
            // Keeps only exact, case-sensitive matches; after RemoveAt the index steps back so the
            // shifted element is checked too.
            for (int i = 0; i < Count; i++)
            {
                // A feature with a null Country throws here.
                if (!this[i].Country.Equals(country))
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }
        /// <summary>
        /// Filter the features in the specified province.
        /// </summary>
        /// <param name="province">Province to filter by.</param>
        public void FilterByProvince(string province)
        {
            for (int i = 0; i < Count; i++)
            {
                if (!this[i].Province.Equals(province))
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }
        /// <summary>
        /// Filter the features in the specified commune.
        /// </summary>
        /// <param name="commune">Commune to filter by.</param>
        public void FilterByCommune(string commune)
        {
            for (int i = 0; i < Count; i++)
            {
                if (!this[i].Commune.Equals(commune))
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }
        /// <summary>
        /// Filter the features whose database record class matches the same class.
        /// </summary>
        /// <param name="Class">Class to filter by.</param>
        public void FilterByClass(string Class)
        {
            for (int i = 0; i < Count; i++)
            {
                // Fires from the 7-day export have a null Class and make this throw.
                if (!this[i].Class.Equals(Class))
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }
        /// <summary>
        /// Filter the features which are between the given dates.
        /// </summary>
        /// <param name="dtIni">Start date</param>
        /// <param name="dtEnd">End date</param>
        public void FilterByDate(DateTime dtIni, DateTime dtEnd)
        {
            DateTime date;
            for (int i = 0; i < Count; i++)
            {
                // Every item that is not a Hotspot is assumed to be a Fire; any other subtype
                // fails the cast.
                if (this[i] is Hotspot)
                    date = ((Hotspot)this[i]).HS_DateTime;
                else
                    date = ((Fire)this[i]).FireDate;

                // Both bounds are inclusive; the times of dtIni and dtEnd are compared as given.
                if (date < dtIni || date > dtEnd)
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Filter by all the date before the specified date.
        /// </summary>
        /// <param name="dt">Date to filter by.</param>
        public void FilterDateBefore(DateTime dt)
        {
            // Keeps dates up to midnight at the start of dt, so later times that day are dropped.
            this.FilterByDate(new DateTime(1900, 1, 1), dt.Date);
        }

        /// <summary>
        /// Filter by all the date after the specified date.
        /// </summary>
        /// <param name="dt">Date to filter by.</param>
        public void FilterDateAfter(DateTime dt)
        {
            // Keeps dates from dt onward up to a fixed far-future limit.
            this.FilterByDate(dt.Date, new DateTime(2050, 1, 1));
        }
        
        /// <summary>
        /// Filters the list by a specified bounding box.
        /// </summary>
        /// <param name="bb">Bounding box the features must be inside of.</param>
        public void FilterByBoundingBox(BoundingBox bb)
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Features with no waypoint are removed, because IsInside returns false for null.
                if (!bb.IsInside(this[i].The_Geom_Waypoint))
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Filters by bounding box
        /// </summary>
        /// <param name="lat1">Lat of the vertex left upper corner</param>
        /// <param name="lon1">Long of the vertex left upper corner</param>
        /// <param name="lat2">Lat of the lower right corner</param>
        /// <param name="lon2">Long of the lower right corner</param>
        public void FilterByBoundingBox(double lat1, double lon1, double lat2, double lon2)
        {
            // lat1 must be the lower latitude and lon1 the lower longitude, or nothing is kept.
            this.FilterByBoundingBox(new BoundingBox(lat1, lon1, lat2, lon2));
        }

        /// <summary>
        /// Obtain the an array containing all the waypoints of the list.
        /// </summary>
        /// <returns>Array of waypoints.</returns>
        public global::FlightPlan.Waypoint[] GetWaypointsArray()
        {
            global::FlightPlan.Waypoint[] toReturn = new global::FlightPlan.Waypoint[this.Count];
            for (int i = 0; i < this.Count; i++)
                toReturn[i] = this[i].The_Geom_Waypoint;

            return toReturn;
        }

        /// <summary>
        /// Obtains an array containing the waypoints of the list
        /// with the specified first waypoint.
        /// </summary>
        /// <param name="startWaypoint">Start waypoint.</param>
        /// <returns>Array of waypoints.</returns>
        public global::FlightPlan.Waypoint[] GetWaypointsArray(global::FlightPlan.Waypoint startWaypoint)
        {
            // Slot 0 holds the start waypoint, so the array is one longer than the list.
            global::FlightPlan.Waypoint[] toReturn = new global::FlightPlan.Waypoint[this.Count + 1];
            toReturn[0] = startWaypoint;
            
            for (int i = 0; i < this.Count; i++)
                toReturn[i + 1] = this[i].The_Geom_Waypoint;

            return toReturn;
        }
    }
}
