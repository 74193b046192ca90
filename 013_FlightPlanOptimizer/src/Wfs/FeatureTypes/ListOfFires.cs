using System;

namespace FlightPlan.Optimizer.Wfs.FeatureTypes    
{
    /// <summary>
    /// Class representing a list of fires.
    /// </summary>
    public class ListOfFires : ListOfFeaturesTypes
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ListOfFires()
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Feature type.</param>
        /// <param name="csvFilename">Csv file containing the desired information.</param>
        public ListOfFires(FeatureType type, string csvFilename)
        {
            this.Load(type, csvFilename);
        }

        /// <summary>
        /// Filter the list of features with the given country full name.
        /// </summary>
        /// <param name="countryFul">Country full name.</param>
        public void FilterByCountryFul(string countryFul)
        {
            for (int i = 0; i < Count; i++)
            {
                // Assumes every item is a Fire; a Hotspot in the list fails the cast.
                if (!((Fire)this[i]).CountryFul.Equals(countryFul))
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }
        
        /// <summary>
        /// Filters the list of features with the given area in hectares.
        /// </summary>
        /// <param name="minArea">Minimum area in hectares.</param>
        /// <param name="maxArea">Maximum area in hectares.</param>
        public void FilterByArea_HA(int minArea, int maxArea)
        {
            double area;

            for (int i = 0; i < Count; i++)
            {
                area = ((Fire)this[i]).Area_HA;

                // Bounds are inclusive; the int limits are compared with the double area, e.g.
                // 10.5 passes for the range 10 to 11.
                if (area < minArea || area > maxArea)
                {
                    this.RemoveAt(i);
                    i--;
                }
            }
        }

    }
}
