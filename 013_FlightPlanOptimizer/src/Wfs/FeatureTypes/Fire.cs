using System;
using System.Collections.Generic;
using System.Linq;

namespace FlightPlan.Optimizer.Wfs.FeatureTypes
{
    /// <summary>
    /// Represents an EFFIS forest fire.
    /// </summary>
    public class Fire : AbstractFeatureType
    {

        /// <summary>
        /// Obtain an array containing listview column names used by fires.
        /// </summary>
        /// <returns>String array containing the column names.</returns>
        public static new string[] GetListViewColumnNames()
        {
            return new string[] { "Id", "Date", "Country", "Province", "Commune", "CountryFul", "Area_HA", "Class", "Lat", "Lon" };

        }

        // Attributes       
            
        /// <summary>
        /// Constructor
        /// </summary>
        public Fire()
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="csvLine">CSV line of the file</param>
        public Fire(string csvLine)
        {
            this.LoadFromCsvLine(csvLine);
        }

        /// <summary>
        /// Fire date
        /// </summary>
        public DateTime FireDate {get;set;} 

        /// <summary>
        /// Area in Hectares
        /// </summary>
        public double Area_HA { get; set; } // csv: AREA_HA
        
        /// <summary>
        /// Country full name
        /// </summary>
        public string CountryFul { get; set; } // csv: NUTS_0_FUL

        /// <summary>
        /// x
        /// </summary>
        public double X { get; set; } // csv: X

        /// <summary>
        /// y
        /// </summary>
        public double Y { get; set; } // csv: Y

        /// <summary>
        /// Last update (date)
        /// </summary>
        public DateTime LastUpdate { get; set; } // csv: LASTUPDATE



        /// <summary>
        /// Loads this instance with data extracted from the given line.
        /// </summary>
        /// <param name="csvLine">Line containing the feature data.</param>
        public override void LoadFromCsvLine(string csvLine)
        {
            // The field count alone decides the layout: 11 fields is the 7-day export, 12 fields
            // adds CLASS after NUTS_0_FUL.
            string[] words = this.SplitCsvLine(csvLine);

            // linea fire 7 dias 
            // FID,THE_GEOM,FIREDATE,NUTS_0,NUTS_1,NUTS_3,AREA_HA,NUTS_0_FUL,X,Y,LASTUPDATE

            // fire 7dias - son 11 columnas
            if (words.Length == 11)
            {
                // Class is never set on this path and stays null.
                SetParameters_Fires7Days(words);                
            }
            else if (words.Length == 12)
            {
                SetParameters_Fires30Days(words);
            }
            else
            {
                // Any other count throws, so one bad line fails the whole file load.
                throw new ArgumentException("csvLine not in correct format");
            }
            
        }
        /// <summary>
        /// Obtain a ListViewItem representing the feature information.
        /// </summary>
        /// <returns>List view item containing the feature information.</returns>
        public override System.Windows.Forms.ListViewItem ToListViewItem()
        {
            // Numbers and dates here use the current UI culture, unlike the parsing, which uses
            // the invariant culture.
            string[] values = new string[] { this.Id, this.FireDate.ToShortDateString(), this.Country, this.Province, this.Commune,
                this.CountryFul, this.Area_HA.ToString(), this.Class, this._the_geom_lat.ToString(), this._the_geom_lon.ToString() };

            System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(values);
            // Tag carries the feature so the selected list row leads back to its object.
            item.Tag = this;

            return item;

        }

        /// <summary>
        /// Sets the called instance's parameters obtaining the
        /// information from the given array (of words).
        /// </summary>
        /// <param name="words">Array containing the information parsed from the csv.</param>
        private void SetParameters_Fires7Days(string[] words)
        {
            // the_geom
            SetProperties(words[0], words[1]);
            
            FireDate = this.Create_Date(words[2]);

            Country = words[3];
            Province = words[4];
            Commune = words[5];

            Area_HA = Double.Parse(words[6], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            CountryFul = words[7];

            X = Double.Parse(words[8], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            Y = Double.Parse(words[9], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

            LastUpdate = this.Create_Date(words[10]);
        }

        /// <summary>
        /// Sets the called instance's parameters obtaining the
        /// information from the given array (of words).
        /// </summary>
        /// <param name="words">Array containing the information parsed from the csv.</param>
        private void SetParameters_Fires30Days(string[] words)
        {
            // the_geom
            SetProperties(words[0], words[1]);

            FireDate = this.Create_Date(words[2]);

            Country = words[3];
            Province = words[4];
            Commune = words[5];

            Area_HA = Double.Parse(words[6], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            CountryFul = words[7];
            Class = words[8];

            X = Double.Parse(words[9], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            Y = Double.Parse(words[10], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

            LastUpdate = this.Create_Date(words[11]);
        }

        /// <summary>
        /// Creates a Date from a day-first string.
        /// </summary>
        /// <param name="date">date in format dd-mm-YYYY</param>
        /// <returns>The parsed date.</returns>
        private DateTime Create_Date(string date)
        {
            // The input is day-month-year, e.g. "05-08-2012" gives 5 August 2012; only '-' is
            // accepted as separator.
            string[] components = date.Split('-');

            // al revés

            int year = Int32.Parse(components[2]);
            int month = Int32.Parse(components[1]);
            int day = Int32.Parse(components[0]);

            // A day or month out of range throws ArgumentOutOfRangeException.
            return new DateTime(year, month, day);
        }

    }
}
