/*
 * Models one fire hotspot record parsed from a downloaded CSV line, plus a list type that filters
 * such records in place. A Hotspot picks its column layout from the field count and parses date,
 * time, confidence and coordinates. It can render itself as a ListView row whose column order
 * matches GetListViewColumnNames. ListOfHotspots loads a CSV for a feature type through its base
 * class and can then narrow itself by Corine code or confidence range.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace FlightPlan.Optimizer.Wfs.FeatureTypes
{
    public class Hotspot : AbstractFeatureType
    {
        private DateTime _date_and_time;

        /// <summary>
        /// This order must stay aligned with the array built in ToListViewItem, since rows are
        /// matched to headers by position.
        /// </summary>
        public static string[] GetListViewColumnNames()
        {
            return new string[]{    "Id", "Date",
                                    "Conf", "Country",
                                    "Province", "Commune",
                                    "Corine", "Class",
                                    "Lat", "Lon"};
        }

        public Hotspot():base()
        {
        }

        public Hotspot(string csvLine):this()
        {
            LoadFromCsvLine(csvLine);
        }

        public DateTime HS_DateTime
        {
            get { return _date_and_time; }
            set { _date_and_time = value; }
        }

        private int _conf;
        public int Conf
        {
            get { return _conf; }
            set { _conf = value; }
        }

        private string _corine;
        public string Corine
        {
            get { return _corine; }
            set { _corine = value; }
        }

        private double _lat;
        public double Lat
        {
            get { return _lat; }
            set { _lat = value; }
        }

        private double _lon;
        public double Lon
        {
            get { return _lon; }
            set { _lon = value; }
        }

        public override void LoadFromCsvLine(string csvLine)
        {
            var words = SplitCsvLine(csvLine);
            // An 11-field line is the 1-day layout. A 12-field line is the 7-day layout, which has
            // an extra Class column at index 9. Any other count throws.
            if(words.Length == 11)
                SetParameters_Hotspot1Day(words);
            else if(words.Length == 12)
                SetParameters_Hotspot7Days(words);
            else
                throw new ArgumentException("csvLine not in correct format");
        }

        public override ListViewItem ToListViewItem()
        {
            var item = new ListViewItem(new string[]{
                            this.Id,
                            this.HS_DateTime.ToShortDateString(),
                            this.Conf.ToString(),
                            this.Country,
                            this.Province,
                            this.Commune,
                            this.Corine,
                            this.Class,
                            this.Lat.ToString(),
                            this.Lon.ToString()});
            // Tag carries the Hotspot itself, so a selected row leads back to its object.
            item.Tag = this;
            return item;
        }

        // Para los csvs de 1 día
        private void SetParameters_Hotspot1Day(string[] words)
        {
            SetProperties(words[0], words[1]);
            Set_HS_DateTime( words[2], words[3]);
            this.Conf =  int.Parse( words[4]);
            this.Country =  words[5];
            this.Province =  words[6];
            this.Commune =  words[7];
            this.Corine =  words[8];
            // Coordinates use the invariant culture, so a dot separator as in 38.75 parses the
            // same on machines whose culture uses a decimal comma.
            this.Lat =  double.Parse( words[9],
                                      CultureInfo.InvariantCulture.NumberFormat);
            this.Lon =  double.Parse( words[10],
                                      CultureInfo.InvariantCulture.NumberFormat);
        }

        // Para los csvs de 7 dias
        private void SetParameters_Hotspot7Days(string[] words)
        {
            SetProperties(words[0], words[1]);
            Set_HS_DateTime( words[2], words[3]);
            this.Conf =  int.Parse( words[4]);
            this.Country =  words[5];
            this.Province =  words[6];
            this.Commune =  words[7];
            this.Corine =  words[8];
            this.Class = words[9];
            this.Lat =  double.Parse( words[10],
                                      CultureInfo.InvariantCulture.NumberFormat);
            this.Lon =  double.Parse( words[11],
                                      CultureInfo.InvariantCulture.NumberFormat);
        }

        /// <summary>
        /// Expects a year-month-day date split on '-' and an hour:minute time split on ':'. Seconds
        /// are always zero. Missing parts or non-numeric text throw from indexing, int.Parse or the
        /// DateTime constructor.
        /// </summary>
        private void Set_HS_DateTime(string hs_date, string hs_hour)
        {
            var date = hs_date.Split(new char[]{'-'});
            var hour = hs_hour.Split(new char[]{':'});
            int year = int.Parse(date[0]);
            int month = int.Parse(date[1]);
            int day = int.Parse(date[2]);
            int h = int.Parse(hour[0]);
            int m = int.Parse(hour[1]);
            this.HS_DateTime = new DateTime(year, month, day, h, m, 0);
        }
    }

    public class ListOfHotspots : ListOfFeaturesTypes
    {
        public ListOfHotspots():base()
        {}

        public ListOfHotspots(FeatureType type, string csvFilename)
        {
            Load(type, csvFilename);
        }
    
        public void FilterByCorine(string corine)
        {
            // RemoveAt shifts later items down, so i steps back to test the item that moved into
            // slot i. With [A,B,C] where B fails, C is checked at index 1 next.
            for(int i=0; i<this.Count; i++)
            {
                if(!((Hotspot)this[i]).Corine.Equals(corine))
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }

        public void FilterByConf(int minConf, int maxConf)
        {
            for(int i=0; i<this.Count; i++)
            {
                int conf = ((Hotspot)this[i]).Conf;
                // Both bounds are inclusive: with 50 and 100, a Conf of 50 stays and 49 is
                // removed.
                if(conf < minConf || conf > maxConf)
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
